/*
 * Text styles of the active drawing from the text-style config: the shipped default config beside
 * this DLL, the user's copy in the settings folder. Each call on the drawing locks the document and
 * runs in its own transaction.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Text;
using System.IO;
using System.Linq;
using Alrato.DiG.CAD.Public.TextStyleManage.Models;
using Alrato.DiG.Core;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.GraphicsInterface;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace Alrato.DiG.CAD.Public.TextStyleManage.Utils;

public static class TextStyleManager
{
    private const string ConfigName = "TextStyleConfig.json";
    private const string Regular = "常规", Bold = "粗", Italic = "斜";

    /// <summary>The shipped default config.</summary>
    public static string DefaultConfigPath { get; } = Path.Combine(Path.GetDirectoryName(typeof(TextStyleManager).Assembly.Location)!, ConfigName);

    /// <summary>The user's config; the first time it is asked for, it starts as a copy of the default.</summary>
    public static string ConfigPath
    {
        get
        {
            string path = Path.Combine(DiGAppShared.UserSettingsFolder, ConfigName);
            if (!File.Exists(path))
            {
                Directory.CreateDirectory(DiGAppShared.UserSettingsFolder);
                File.Copy(DefaultConfigPath, path);
            }
            return path;
        }
    }

    private static List<string>? _systemFontList;

    /// <summary>Face names of the TrueType fonts installed in Windows.</summary>
    public static List<string> SystemFontList =>
        _systemFontList ??= new InstalledFontCollection().Families.Select(family => family.Name).ToList();

    /// <summary>Config entries by style name: what a style read from the drawing takes its tag, meaning and print height from.</summary>
    private static Dictionary<string, TextStyleInfo> _styleDic = new(StringComparer.OrdinalIgnoreCase);

    public static void UpdateTextStyleDictionary(List<TextStyleInfo> styleInfos)
    {
        var dic = new Dictionary<string, TextStyleInfo>(StringComparer.OrdinalIgnoreCase);
        foreach (var info in styleInfos.Where(info => !string.IsNullOrEmpty(info.StyleName)))
        {
            dic.TryAdd(info.StyleName, info);
        }
        _styleDic = dic;
    }

    /// <summary>The drawing's text styles: name → id.</summary>
    public static Dictionary<string, ObjectId> GetExistStyles() =>
        Run(tr => ((TextStyleTable)tr.GetObject(Database.TextStyleTableId, OpenMode.ForRead))
            .Cast<ObjectId>().ToDictionary(id => ((TextStyleTableRecord)tr.GetObject(id, OpenMode.ForRead)).Name));

    /// <summary>The style's settings, or null when the id is no text style.</summary>
    public static TextStyleInfo? GetStyleInfoByObjectId(ObjectId objectId)
    {
        if (objectId.IsNull) return null;
        return Run(tr =>
        {
            if (tr.GetObject(objectId, OpenMode.ForRead) is not TextStyleTableRecord style) return null;
            bool trueType = !string.IsNullOrEmpty(style.Font.TypeFace);
            _styleDic.TryGetValue(style.Name, out var config);
            return new TextStyleInfo
            {
                TextStyleTag = config?.TextStyleTag ?? "",
                StyleMeaning = config?.StyleMeaning ?? "",
                FontHeightForPrint = config?.FontHeightForPrint ?? 0,
                StyleName = style.Name,
                FontName = trueType ? style.Font.TypeFace : style.FileName,
                FontStyle = !trueType || !(style.Font.Bold || style.Font.Italic) ? Regular
                    : (style.Font.Bold ? Bold : "") + (style.Font.Italic ? Italic : "") + "体",
                IsUseBigFont = !trueType && !string.IsNullOrEmpty(style.BigFontFileName),
                BigFontName = trueType ? "" : style.BigFontFileName,
                FontHeight = style.TextSize,
                XScale = style.XScale,
                ObliquingAngle = Math.Round(style.ObliquingAngle * 180 / Math.PI, 6),
                IsVertical = style.IsVertical,
                Backwards = (style.FlagBits & 2) != 0,
                UpsideDown = (style.FlagBits & 4) != 0,
                Annotative = style.Annotative == AnnotativeStates.True,
                PaperOrientation = style.PaperOrientation == PaperOrientationStates.True,
            };
        });
    }

    public static bool CheckStyleExist(string styleName) =>
        Run(tr => ((TextStyleTable)tr.GetObject(Database.TextStyleTableId, OpenMode.ForRead)).Has(styleName));

    /// <summary>Adds the style; false (nothing changed) when the drawing already has one of that name.</summary>
    public static bool AddStyleByStyleInfo(TextStyleInfo info) =>
        Run(tr =>
        {
            var table = (TextStyleTable)tr.GetObject(Database.TextStyleTableId, OpenMode.ForWrite);
            if (table.Has(info.StyleName)) return false;
            var style = new TextStyleTableRecord { Name = info.StyleName };
            table.Add(style);
            tr.AddNewlyCreatedDBObject(style, true);
            Apply(style, info);
            return true;
        });

    /// <summary>Sets the existing style of that name to the info's settings.</summary>
    public static void UpdateStyleByStyleModel(TextStyleInfo info) =>
        Run(tr =>
        {
            var table = (TextStyleTable)tr.GetObject(Database.TextStyleTableId, OpenMode.ForRead);
            Apply((TextStyleTableRecord)tr.GetObject(table[info.StyleName], OpenMode.ForWrite), info);
            return true;
        });

    private static void Apply(TextStyleTableRecord style, TextStyleInfo info)
    {
        if (info.FontName.EndsWith(".shx", StringComparison.OrdinalIgnoreCase))
        {
            style.Font = new FontDescriptor("", false, false, 0, 0);
            style.FileName = info.FontName;
            style.BigFontFileName = info.IsUseBigFont ? info.BigFontName : "";
        }
        else
        {
            string fontStyle = info.FontStyle ?? "";
            style.Font = new FontDescriptor(info.FontName, fontStyle.Contains(Bold), fontStyle.Contains(Italic), 0, 0);
            style.BigFontFileName = "";
        }
        style.TextSize = info.FontHeight;
        style.XScale = info.XScale;
        style.ObliquingAngle = info.ObliquingAngle * Math.PI / 180;
        style.IsVertical = info.IsVertical;
        style.FlagBits = (byte)((info.Backwards ? 2 : 0) | (info.UpsideDown ? 4 : 0));
        style.Annotative = info.Annotative ? AnnotativeStates.True : AnnotativeStates.False;
        // Paper orientation applies to annotative styles only.
        if (info.Annotative) style.SetPaperOrientation(info.PaperOrientation);
    }

    private static Database Database => Application.DocumentManager.MdiActiveDocument.Database;

    private static T Run<T>(Func<Transaction, T> work)
    {
        Document doc = Application.DocumentManager.MdiActiveDocument;
        using (doc.LockDocument())
        using (Transaction tr = doc.Database.TransactionManager.StartTransaction())
        {
            T result = work(tr);
            tr.Commit();
            return result;
        }
    }
}
