/*
 * Shows AutoCAD task dialogs for warnings, exceptions and OK/Cancel confirmations. Each one is
 * parented to the given WPF window's handle, or to AutoCAD's main window when no parent is passed.
 */
using System;
using System.Windows;
using System.Windows.Interop;
using Autodesk.Windows;

namespace Alrato.DiG.CAD.Main.Utils;

public static class AcadTaskDialogUtils {
    /// <summary>
    /// Button IDs given to the confirm dialog's buttons; Show returns the ID of the button pressed.
    /// </summary>
    private const int OkButtonId = 1;
    private const int CancelButtonId = 2;

    public static void ShowWarning(string title, string message, Window parent = null) {
        var dialog = new TaskDialog() {
            WindowTitle = title,
            MainIcon = TaskDialogIcon.Warning,
            MainInstruction = message
        };
        dialog.Show(parent == null
            ? Autodesk.AutoCAD.ApplicationServices.Core.Application.MainWindow.Handle
            : new WindowInteropHelper(parent).Handle);
    }

    public static void ShowError(string name, Exception ex, Window parent = null) {
        // Shows the exception message as the main text and the full ex.ToString(), including the
        // stack trace, in the expandable section. The title is the given name followed by a fixed
        // suffix.
        var dialog = new TaskDialog() {
            WindowTitle = name + "发生异常",
            MainIcon = TaskDialogIcon.Error,
            MainInstruction = ex.Message,
            ExpandedText = ex.ToString(),
        };
        dialog.Show(parent == null
            ? Autodesk.AutoCAD.ApplicationServices.Core.Application.MainWindow.Handle
            : new WindowInteropHelper(parent).Handle);
    }

    internal static bool Prompt(string title, string message, Window parent) {
        var confirmDialog = new TaskDialog() {
            WindowTitle = title,
            MainIcon = TaskDialogIcon.Information,
            MainInstruction = message
        };
        confirmDialog.Buttons.Add(new TaskDialogButton(OkButtonId, "确定"));
        confirmDialog.Buttons.Add(new TaskDialogButton(CancelButtonId, "取消"));
        var result = confirmDialog.Show(parent == null
            ? Autodesk.AutoCAD.ApplicationServices.Core.Application.MainWindow.Handle
            : new WindowInteropHelper(parent).Handle);

        // Any result other than the OK button's ID, such as pressing Cancel, yields false.
        return result == OkButtonId;
    }
}
