/*
 * The text-style config: a JSON list of TextStyleInfo.
 */
using System.Collections.Generic;
using System.IO;
using System.Text.Encodings.Web;
using System.Text.Json;
using Alrato.DiG.CAD.Public.TextStyleManage.Models;

namespace Alrato.DiG.CAD.Public.TextStyleManage.Utils;

public static class TextStyleConfigUtil
{
    // Chinese text stays readable in the file.
    private static readonly JsonSerializerOptions Options = new() { WriteIndented = true, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

    /// <summary>
    /// A file holding only null gives an empty list. A missing file throws. Property names must
    /// match case-sensitively, since the options don't relax that.
    /// </summary>
    public static List<TextStyleInfo> GetStyleInfosFromJsonFile(string path) =>
        JsonSerializer.Deserialize<List<TextStyleInfo>>(File.ReadAllText(path), Options) ?? new List<TextStyleInfo>();

    public static void SetJsonFile(List<TextStyleInfo> styleInfos, string path)
    {
        Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path))!);
        // This overwrites any existing file. The folder is created first so that a new user config
        // can be saved.
        File.WriteAllText(path, JsonSerializer.Serialize(styleInfos, Options));
    }
}
