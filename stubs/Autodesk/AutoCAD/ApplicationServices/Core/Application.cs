// Stands in for AutoCAD's .NET API (the host program, which can't be had here): the application's shared state.
#nullable disable
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using Autodesk.AutoCAD.Windows;

namespace Autodesk.AutoCAD.ApplicationServices.Core;

public static class Application
{
    private static readonly Dictionary<string, object> SystemVariables = new(StringComparer.OrdinalIgnoreCase) { ["COLORTHEME"] = (short)1 };

    public static DocumentCollection DocumentManager { get; } = new();
    public static Window MainWindow { get; } = new();

    /// <summary>Held by the host while a command runs; work from other threads takes it so it never overlaps one.</summary>
    public static object CommandLock { get; } = new();

    /// <summary>Command text that Document.SendStringToExecute queued; the host runs it after the current command.</summary>
    public static ConcurrentQueue<string> CommandQueue { get; } = new();

    public static event SystemVariableChangedEventHandler SystemVariableChanged;

    public static object GetSystemVariable(string name) =>
        SystemVariables.TryGetValue(name, out var value) ? value : throw new Runtime.Exception($"eInvalidInput: {name}");

    public static void SetSystemVariable(string name, object value)
    {
        SystemVariables[name] = value;
        SystemVariableChanged?.Invoke(null, new SystemVariableChangedEventArgs(name, true));
    }

    public static void ShowAlertDialog(string message) => Console.WriteLine(message);
}
