/*
 * The layer sheet as a CSV file (UTF-8 with BOM, so Excel shows the Chinese text): a header row,
 * then one row per layer in LayerInfo's column order. Fields holding a comma, quote or line break
 * are quoted, so a sheet reads back as written.
 */
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using Alrato.DiG.CAD.Public.LayerManage.Models;

namespace Alrato.DiG.CAD.Public.LayerManage.Utils;

public static class ConvertCSVUtil
{
    /// <summary>
    /// Written as the first row, and the reader skips the first row whatever it holds, so this
    /// column order must match the field positions used on both sides.
    /// </summary>
    private const string Header = "groupName,layerTag,layerName,layerLabel,layerColor,lineType,layerExplain,lineWidth,isPrint,transparence";

    /// <summary>
    /// Fields are mapped by position. A row with fewer than ten fields, a non-boolean isPrint or a
    /// non-integer transparence makes the whole read throw.
    /// </summary>
    public static List<LayerInfo> GetLayerListFromSheet(string path) =>
        ParseRows(File.ReadAllText(path)).Skip(1).Select(f => new LayerInfo
        {
            groupName = f[0], layerTag = f[1], layerName = f[2], layerLabel = f[3], layerColor = f[4],
            lineType = f[5], layerExplain = f[6], lineWidth = f[7], isPrint = bool.Parse(f[8]),
            transparence = int.Parse(f[9], CultureInfo.InvariantCulture),
        }).ToList();

    public static void SetExcelFile(List<LayerInfo> layerInfos, string path)
    {
        var text = new StringBuilder(Header).Append("\r\n");
        foreach (var i in layerInfos)
        {
            // isPrint.ToString() gives "True" or "False", which bool.Parse reads back. The
            // invariant culture keeps transparence as plain digits.
            var fields = new[] { i.groupName, i.layerTag, i.layerName, i.layerLabel, i.layerColor, i.lineType,
                i.layerExplain, i.lineWidth, i.isPrint.ToString(), i.transparence.ToString(CultureInfo.InvariantCulture) };
            text.Append(string.Join(",", fields.Select(Quote))).Append("\r\n");
        }
        // The folder is created first so that a user sheet in a new settings folder can be
        // written.
        Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path))!);
        // A BOM is written so that Excel reads the file as UTF-8.
        File.WriteAllText(path, text.ToString(), new UTF8Encoding(true));
    }

    /// <summary>
    /// A null field becomes empty. For example, a"b,c is written as "a""b,c".
    /// </summary>
    private static string Quote(string? field) =>
        field != null && field.IndexOfAny(new[] { ',', '"', '\r', '\n' }) >= 0 ? "\"" + field.Replace("\"", "\"\"") + "\"" : field ?? "";

    /// <summary>
    /// A small state machine over the text yields one string array per non-blank line. Line breaks
    /// and commas inside quotes stay part of the field.
    /// </summary>
    private static IEnumerable<string[]> ParseRows(string text)
    {
        var row = new List<string>();
        var field = new StringBuilder();
        bool quoted = false;
        for (int i = 0; i <= text.Length; i++)
        {
            // The loop runs one step past the end and treats that step as '\n', so a last row
            // without a line break is still returned.
            char c = i < text.Length ? text[i] : '\n';
            if (quoted)
            {
                // Inside quotes, a doubled quote is one literal quote and a single quote ends the
                // quoting.
                if (c != '"') field.Append(c);
                else if (i + 1 < text.Length && text[i + 1] == '"') { field.Append('"'); i++; }
                else quoted = false;
            }
            else if (c == '"') quoted = true;
            else if (c == ',') { row.Add(field.ToString()); field.Clear(); }
            else if (c == '\r' || c == '\n')
            {
                // CRLF counts as one line break rather than two.
                if (c == '\r' && i + 1 < text.Length && text[i + 1] == '\n') i++;
                row.Add(field.ToString());
                field.Clear();
                // A blank line (one empty field) is no row.
                if (row.Count > 1 || row[0].Length > 0) yield return row.ToArray();
                row.Clear();
            }
            else field.Append(c);
        }
    }
}
