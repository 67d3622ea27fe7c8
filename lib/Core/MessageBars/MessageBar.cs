/*
 * Dismissable notices a window shows above its content: errors and warnings with a title and text.
 */
using System;
using System.Collections.ObjectModel;

namespace Alrato.DiG.Core.MessageBars;

public enum MessageBarSeverity
{
    Warning,
    Error,
}

/// <summary>
/// The properties are init-only, so a bar can't change after it is added. To change a notice,
/// remove the bar and add a new one.
/// </summary>
public class MessageBar
{
    public MessageBarSeverity Severity { get; init; }
    public string Title { get; init; } = string.Empty;
    public string Message { get; init; } = string.Empty;
}

public static class MessageBarExtensions
{
    /// <summary>
    /// The bar gets the fixed title 错误, and only the message text is shown.
    /// </summary>
    public static void AddError(this ObservableCollection<MessageBar> bars, string message, Exception exception) =>
        bars.AddError("错误", message);

    public static void AddError(this ObservableCollection<MessageBar> bars, string title, string message) =>
        bars.Add(new MessageBar { Severity = MessageBarSeverity.Error, Title = title, Message = message });

    /// <summary>
    /// The bar gets the fixed title 警告.
    /// </summary>
    public static void AddWarning(this ObservableCollection<MessageBar> bars, string message) =>
        bars.AddWarning("警告", message);

    /// <summary>
    /// Each call appends a new bar, so the same warning added twice is shown twice.
    /// </summary>
    public static void AddWarning(this ObservableCollection<MessageBar> bars, string title, string message) =>
        bars.Add(new MessageBar { Severity = MessageBarSeverity.Warning, Title = title, Message = message });
}
