// Stands in for AutoCAD's .NET API (the host program, which can't be had here): the application, sharing Core.Application's state.
#nullable disable
using Autodesk.AutoCAD.Windows;

namespace Autodesk.AutoCAD.ApplicationServices;

/// <summary>
/// Forwards each Application member to Core.Application, sharing its state.
/// </summary>
public static class Application
{
    public static DocumentCollection DocumentManager => Core.Application.DocumentManager;
    public static Window MainWindow => Core.Application.MainWindow;

    public static event SystemVariableChangedEventHandler SystemVariableChanged
    {
        add => Core.Application.SystemVariableChanged += value;
        remove => Core.Application.SystemVariableChanged -= value;
    }

    public static object GetSystemVariable(string name) => Core.Application.GetSystemVariable(name);
    public static void SetSystemVariable(string name, object value) => Core.Application.SetSystemVariable(name, value);
    /// <summary>
    /// Prints to the console, unlike AutoCAD, which shows an alert dialog.
    /// </summary>
    public static void ShowAlertDialog(string message) => Core.Application.ShowAlertDialog(message);
}

public delegate void SystemVariableChangedEventHandler(object sender, SystemVariableChangedEventArgs e);

public sealed class SystemVariableChangedEventArgs(string name, bool changed) : System.EventArgs
{
    public string Name { get; } = name;
    public bool Changed { get; } = changed;
}
