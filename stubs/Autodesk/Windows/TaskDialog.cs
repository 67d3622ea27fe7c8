// Stands in for AutoCAD's .NET API (the host program, which can't be had here): task dialogs and the UI thread's dispatcher.
#nullable disable
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading.Tasks;

namespace Autodesk.Windows;

public enum TaskDialogIcon { None, Warning, Error, Information, Shield }

public sealed class TaskDialogButton(int id, string text)
{
    public int ButtonId { get; } = id;
    public string ButtonText { get; } = text;
}

/// <summary>Prints its texts and buttons and reads one console line: a number is the pressed button's id;
/// anything else, an empty line or end of input is Cancel (2).</summary>
public sealed class TaskDialog
{
    public string WindowTitle { get; set; }
    public string MainInstruction { get; set; }
    public string ContentText { get; set; }
    public string ExpandedText { get; set; }
    public TaskDialogIcon MainIcon { get; set; }
    public List<TaskDialogButton> Buttons { get; } = new();

    public int Show() => Show(IntPtr.Zero);

    public int Show(IntPtr owner)
    {
        Console.WriteLine($"[{MainIcon}] {WindowTitle}");
        foreach (var text in new[] { MainInstruction, ContentText, ExpandedText })
            if (!string.IsNullOrEmpty(text)) Console.WriteLine(text);
        foreach (var button in Buttons) Console.WriteLine($"  {button.ButtonId}: {button.ButtonText}");
        Console.Write("> ");
        return int.TryParse(Console.ReadLine(), out var id) ? id : 2;
    }
}

public static class ComponentManager
{
    public static ApplicationMenu ApplicationMenu { get; } = new();
}

public sealed class ApplicationMenu
{
    public ApplicationMenuWindow MenuWindow { get; } = new();
}

public sealed class ApplicationMenuWindow
{
    public UiDispatcher Dispatcher { get; } = new();
}

/// <summary>Runs work meant for AutoCAD's UI thread at once on the calling thread, under the host's command lock.</summary>
public sealed class UiDispatcher
{
    public Task BeginInvoke(Delegate method, params object[] args)
    {
        lock (AutoCAD.ApplicationServices.Core.Application.CommandLock)
        {
            try
            {
                method.DynamicInvoke(args);
                return Task.CompletedTask;
            }
            catch (TargetInvocationException e)
            {
                return Task.FromException(e.InnerException!);
            }
        }
    }
}
