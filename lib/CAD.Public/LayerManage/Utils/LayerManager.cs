/*
 * Layers of the active drawing from the layer sheet: the shipped default sheet beside this DLL, the
 * user's copy in the settings folder. Each call on the drawing locks the document and runs in its
 * own transaction.
 */
using System.Collections.Generic;
using System.IO;
using Alrato.DiG.CAD.Public.LayerManage.Models;
using Alrato.DiG.Core;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.DatabaseServices;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace Alrato.DiG.CAD.Public.LayerManage.Utils;

public static class LayerManager
{
    private const string SheetName = "LayerConfig.csv";

    /// <summary>The shipped default sheet.</summary>
    public static string CfgAppPath { get; } = Path.Combine(Path.GetDirectoryName(typeof(LayerManager).Assembly.Location)!, SheetName);

    /// <summary>The user's sheet, written by the layer window.</summary>
    public static string CfgUserPath { get; } = Path.Combine(DiGAppShared.UserSettingsFolder, SheetName);

    /// <summary>Layer by tag; null until first used, then read from the user sheet if it exists, else the default.</summary>
    private static Dictionary<string, LayerInfo>? _layerDic;

    /// <summary>The current list's row for the tag (the first one when several carry it), or null when none does.</summary>
    public static LayerInfo? GetLayerInfoByTag(LayerTags tag)
    {
        if (_layerDic == null)
        {
            UpdateLayerDic(ConvertCSVUtil.GetLayerListFromSheet(File.Exists(CfgUserPath) ? CfgUserPath : CfgAppPath));
        }
        return _layerDic!.TryGetValue(tag.ToString(), out var info) ? info : null;
    }

    /// <summary>Makes the list the current one for GetLayerInfoByTag.</summary>
    public static void UpdateLayerDic(List<LayerInfo> layerInfos)
    {
        var dic = new Dictionary<string, LayerInfo>();
        foreach (var info in layerInfos)
        {
            if (!string.IsNullOrEmpty(info.layerTag)) dic.TryAdd(info.layerTag, info);
        }
        _layerDic = dic;
    }

    /// <summary>Adds the layer when the drawing lacks it; an existing one keeps its properties.</summary>
    public static void EnsureLayerExist(LayerInfo layerInfo)
    {
        if (!CheckStyleExist(layerInfo.layerName)) AddLayerByLayerModel(layerInfo);
    }

    /// <summary>Whether the active drawing has a layer of that name.</summary>
    public static bool CheckStyleExist(string layerName)
    {
        Document doc = Application.DocumentManager.MdiActiveDocument;
        using (doc.LockDocument())
        using (Transaction tr = doc.Database.TransactionManager.StartTransaction())
        {
            bool has = ((LayerTable)tr.GetObject(doc.Database.LayerTableId, OpenMode.ForRead)).Has(layerName);
            tr.Commit();
            return has;
        }
    }

    public static void AddLayerByLayerModel(LayerInfo layerInfo) => Write(layerInfo, true);

    public static void UpdateLayerByLayerModel(LayerInfo layerInfo) => Write(layerInfo, false);

    private static void Write(LayerInfo info, bool add)
    {
        Document doc = Application.DocumentManager.MdiActiveDocument;
        Database db = doc.Database;
        using (doc.LockDocument())
        using (Transaction tr = db.TransactionManager.StartTransaction())
        {
            var linetypes = (LinetypeTable)tr.GetObject(db.LinetypeTableId, OpenMode.ForRead);
            if (!linetypes.Has(info.lineType)) db.LoadLineTypeFile(info.lineType, "acad.lin");

            var layers = (LayerTable)tr.GetObject(db.LayerTableId, OpenMode.ForWrite);
            LayerTableRecord layer;
            if (add)
            {
                layer = new LayerTableRecord { Name = info.layerName };
                layers.Add(layer);
                tr.AddNewlyCreatedDBObject(layer, true);
            }
            else
            {
                layer = (LayerTableRecord)tr.GetObject(layers[info.layerName], OpenMode.ForWrite);
            }
            layer.Color = Color.FromColorIndex(ColorMethod.ByAci, short.Parse(info.layerColor));
            layer.LinetypeObjectId = linetypes[info.lineType];
            layer.LineWeight = LineWeightEnumConvert.GetEnumFromSimName(info.lineWidth);
            layer.IsPlottable = info.isPrint;
            // Percent transparent to alpha: 0 % is opaque (255).
            layer.Transparency = new Transparency((byte)(255 * (100 - info.transparence) / 100));
            layer.Description = info.layerExplain;
            tr.Commit();
        }
    }
}
