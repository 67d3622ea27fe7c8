// Stand-in for Syncfusion's SfSkinManager, Fluent theme settings and licensing (paid, not served here).
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Syncfusion.SfSkinManager
{
    public interface IThemeSetting
    {
        FontFamily? FontFamily { get; }
        Brush? PrimaryBackground { get; }
    }

    public class Theme(string themeName)
    {
        public string ThemeName { get; } = themeName;
    }

    /// <summary>Applies a registered theme's settings: its font to the control, its brush as resource "PrimaryBackground".</summary>
    public static class SfSkinManager
    {
        private static readonly Dictionary<string, IThemeSetting> Settings = new();

        public static void RegisterThemeSettings(string themeName, IThemeSetting themeSetting) => Settings[themeName] = themeSetting;

        public static void SetTheme(DependencyObject obj, Theme theme)
        {
            if (!Settings.TryGetValue(theme.ThemeName, out var setting)) return;
            if (setting.FontFamily != null) obj.SetValue(Control.FontFamilyProperty, setting.FontFamily);
            if (setting.PrimaryBackground != null && obj is FrameworkElement element)
                element.Resources["PrimaryBackground"] = setting.PrimaryBackground;
        }

        /// <summary>Takes back what SetTheme applied to the element.</summary>
        public static void Dispose(DependencyObject obj)
        {
            obj.ClearValue(Control.FontFamilyProperty);
            (obj as FrameworkElement)?.Resources.Remove("PrimaryBackground");
        }
    }
}

namespace Syncfusion.Themes.FluentLight.WPF
{
    public class FluentLightThemeSettings : Syncfusion.SfSkinManager.IThemeSetting
    {
        public FontFamily? FontFamily { get; set; }
        public Brush? PrimaryBackground { get; set; }
    }
}

namespace Syncfusion.Themes.FluentDark.WPF
{
    public class FluentDarkThemeSettings : Syncfusion.SfSkinManager.IThemeSetting
    {
        public FontFamily? FontFamily { get; set; }
        public Brush? PrimaryBackground { get; set; }
    }
}

namespace Syncfusion.Licensing
{
    public static class SyncfusionLicenseProvider
    {
        /// <summary>The licence check stays in force: this stand-in validates no key, so none is ever registered as valid.</summary>
        public static void RegisterLicense(string licenseKey) =>
            Trace.TraceWarning("Syncfusion licence key not accepted: no valid Syncfusion licence is registered.");
    }
}
