/*
 * Tests the layer helpers against drawings opened from empty temp files. Layers are added and
 * updated from LayerInfo rows, and AssertLayer reads each one back in its own transaction to check
 * its properties. Other tests look rows up by tag and round-trip the CSV sheet. The tag test swaps
 * LayerManager's row list for its own and reloads the shipped sheet from CfgAppPath at the end, so
 * later tests in the "Console" collection see the shipped rows again.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using Alrato.DiG.CAD.Public.LayerManage;
using Alrato.DiG.CAD.Public.LayerManage.Models;
using Alrato.DiG.CAD.Public.LayerManage.Utils;
using Autodesk.AutoCAD.DatabaseServices;
using Xunit;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace Alrato.DiG.Tests.CadPublic;

/// <summary>
/// xUnit runs tests of one collection one after another, which matters because these tests share
/// LayerManager's static rows and the open-document list.
/// </summary>
[Collection("Console")]
public class LayerManagerTests
{
    /// <summary>
    /// The explanation holds a comma, quotes and a newline, so the CSV round trip must quote and
    /// escape it to read back equal.
    /// </summary>
    private static LayerInfo Row(string tag, string name) => new()
    {
        groupName = "组", layerTag = tag, layerName = name, layerLabel = "标签", layerColor = "3",
        lineType = "DASHED", layerExplain = "说明, \"引号\"\n第二行", lineWidth = "0.25", isPrint = false, transparence = 50,
    };

    /// <summary>
    /// Compares the layer named by the row with each sheet field: colour index parsed from text,
    /// linetype name through its record, line weight mapped back to the sheet's short form, plot
    /// flag, alpha and description.
    /// </summary>
    private static void AssertLayer(Database db, LayerInfo info)
    {
        // Read-only check, so the transaction ends on disposal without a commit.
        using var tr = db.TransactionManager.StartTransaction();
        var layers = (LayerTable)tr.GetObject(db.LayerTableId, OpenMode.ForRead);
        var layer = (LayerTableRecord)tr.GetObject(layers[info.layerName], OpenMode.ForRead);
        var lineType = (LinetypeTableRecord)tr.GetObject(layer.LinetypeObjectId, OpenMode.ForRead);
        Assert.Equal(short.Parse(info.layerColor), layer.Color.ColorIndex);
        Assert.Equal(info.lineType, lineType.Name);
        Assert.Equal(info.lineWidth, LineWeightEnumConvert.GetSimNameFromEnumName(layer.LineWeight.ToString()));
        Assert.Equal(info.isPrint, layer.IsPlottable);
        // Integer arithmetic: transparence 50 gives 255*50/100 = 127; transparence 0 gives 255,
        // fully opaque.
        Assert.Equal(255 * (100 - info.transparence) / 100, layer.Transparency.Alpha);
        Assert.Equal(info.layerExplain, layer.Description);
    }

    [Fact]
    public void LayerAddedThenUpdated_ReadsBackItsProperties()
    {
        var doc = Application.DocumentManager.Open(Path.GetTempFileName(), false);
        var info = Row("", "T_层");
        // A new drawing does not yet hold the name, so the later true comes from the add.
        Assert.False(LayerManager.CheckStyleExist(info.layerName));
        LayerManager.AddLayerByLayerModel(info);
        Assert.True(LayerManager.CheckStyleExist(info.layerName));
        AssertLayer(doc.Database, info);

        // Every checked property gets a new value, so a passing AssertLayer shows the update took
        // effect rather than leftovers from the add.
        info.layerColor = "1"; info.lineType = "Continuous"; info.lineWidth = "1.00";
        info.isPrint = true; info.transparence = 0; info.layerExplain = "新";
        LayerManager.UpdateLayerByLayerModel(info);
        AssertLayer(doc.Database, info);
        doc.CloseAndDiscard();
    }

    [Fact]
    public void TagLookup_UsesCurrentList_NullWithoutRow_EnsureKeepsExistingLayer()
    {
        var doc = Application.DocumentManager.Open(Path.GetTempFileName(), false);
        // One untagged row and two rows sharing PanelTag; the lookup is expected to return the
        // first of the two, and OutlineTag, having no row, gives null.
        LayerManager.UpdateLayerDic(new List<LayerInfo> { Row("", "无标签"), Row("PanelTag", "T_面板"), Row("PanelTag", "T_第二") });
        Assert.Null(LayerManager.GetLayerInfoByTag(LayerTags.OutlineTag));
        var panel = LayerManager.GetLayerInfoByTag(LayerTags.PanelTag)!;
        Assert.Equal("T_面板", panel.layerName);

        LayerManager.EnsureLayerExist(panel);
        AssertLayer(doc.Database, panel);
        var changed = Row("PanelTag", "T_面板");
        changed.layerColor = "5";
        // Same name with a different colour: the existing layer keeps colour 3, as the repeated
        // AssertLayer against panel shows.
        LayerManager.EnsureLayerExist(changed);
        AssertLayer(doc.Database, panel);

        // Puts back the shipped rows that other tests read by tag.
        LayerManager.UpdateLayerDic(ConvertCSVUtil.GetLayerListFromSheet(LayerManager.CfgAppPath));
        doc.CloseAndDiscard();
    }

    [Fact]
    public void ShippedSheet_HasARowForEveryTag()
    {
        var rows = ConvertCSVUtil.GetLayerListFromSheet(LayerManager.CfgAppPath);
        // Every LayerTags name needs a row with a non-empty layer name, or GetLayerInfoByTag would
        // give null for that tag.
        foreach (var tag in Enum.GetNames<LayerTags>())
            Assert.Contains(rows, r => r.layerTag == tag && r.layerName.Length > 0);
    }

    [Fact]
    public void Sheet_WrittenAndReadBack_Equal()
    {
        var rows = new List<LayerInfo> { Row("PanelTag", "A,B"), Row("", "C") };
        // The Guid folder does not exist beforehand, so the write has to create it.
        var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + "/layers.csv");
        ConvertCSVUtil.SetExcelFile(rows, path);
        // Comparing serialized JSON checks every serialized property of every row at once.
        Assert.Equal(JsonSerializer.Serialize(rows), JsonSerializer.Serialize(ConvertCSVUtil.GetLayerListFromSheet(path)));
    }
}
