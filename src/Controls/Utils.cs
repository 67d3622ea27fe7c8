/*
 * Reports whether the code runs inside Visual Studio's designer; the process executable's name is
 * checked once against devenv, and the result is shared process-wide.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;

namespace Alrato.DiG.CAD.Main.Controls;

internal static class Utils
{
    /// <summary>
    /// The control argument is ignored, so every control gets the same value.
    /// </summary>
    public static bool IsDesignMode(this Control control) => _designMode;

    public static bool DesignMode => _designMode;

    private static bool _designMode = string.Equals(Path.GetFileNameWithoutExtension(Process.GetCurrentProcess().MainModule!.FileName), "devenv", StringComparison.OrdinalIgnoreCase);
}
