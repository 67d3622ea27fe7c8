/*
 * Finds font files: the host's Fonts folder (AutoCAD's, beside acad.exe), then the system fonts folder.
 */
using System;
using System.IO;
using System.Linq;

namespace Alrato.DiG.CAD.Public.TextStyleManage.Utils;

public static class TextStyleUtil
{
    /// <summary>The full path of the font file of that name (e.g. "gbenor.shx"), or "" when there is none.</summary>
    public static string FindFontFileByFontName(string fontName) =>
        new[] { Path.Combine(AppContext.BaseDirectory, "Fonts"), Environment.GetFolderPath(Environment.SpecialFolder.Fonts) }
            .Where(dir => dir.Length > 0)
            .Select(dir => Path.Combine(dir, fontName))
            .FirstOrDefault(File.Exists) ?? "";
}
