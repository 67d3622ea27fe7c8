/*
 * Extension helpers for add-in windows. They set a window's owner to AutoCAD's main window, apply
 * a light or dark Syncfusion theme, and dispose the skin manager's data for that window when it
 * closes. They also merge the assembly's generic theme dictionary into a window.
 */
using System;
using System.Windows;
using System.Windows.Interop;
using Syncfusion.SfSkinManager;

namespace Alrato.DiG.CAD.Main.Utils;

internal static class AcadSubWindowUtils {
    public static Window OwnByAcad(this Window window) {
        var acadMainWindowHandle = Autodesk.AutoCAD.ApplicationServices.Core.Application.MainWindow.Handle;
        // Sets the owner through the native handle, because the AutoCAD main window is not a WPF
        // Window; the window is returned for chaining.
        new WindowInteropHelper(window).Owner = acadMainWindowHandle;
        return window;
    }

    public static void SetTheme(this Window window) {
        // Clears existing resources before the skin is applied. Dark is used only when both the
        // allow flag and the current-theme check agree. IconForeground is then pointed at the
        // matching icon brush entry.
        window.Resources = null;
        if (TheMainApp.AllowDarkTheme && TheMainApp.CurrentThemeIsDark()) {
            SfSkinManager.SetTheme(window, new Theme(TheMainApp.DarkThemeName));
            window.Resources["IconForeground"] = window.Resources["IconWhite"];
        } else {
            SfSkinManager.SetTheme(window, new Theme(TheMainApp.LightThemeName));
            window.Resources["IconForeground"] = window.Resources["IconBlack"];
        }

        // The handler removes itself and disposes the skin data, so each SetTheme call is paired
        // with one cleanup on close.
        window.Closed += ClosedClearThemeHandler;
    }

    public static void ClosedClearThemeHandler(object sender, EventArgs e) {
        if (sender is Window window) {
            window.Closed -= ClosedClearThemeHandler;
            SfSkinManager.Dispose(window);
        } else {
            throw new ArgumentException("只能处理window类型的关闭事件");
        }
    }

    internal static void AddGenericTheme(Window window) {
        ResourceDictionary genericTheme = new() {
            Source = new Uri("pack://application:,,,/Alrato.DiG.CAD.Main;component/Themes/Generic.xaml")
        };
        window.Resources.MergedDictionaries.Add(genericTheme);
    }
}
