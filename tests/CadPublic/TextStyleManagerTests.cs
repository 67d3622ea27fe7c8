/*
 * Tests the text style helpers. A TextStyleInfo is added to a fresh drawing, read back and found
 * equal, then changed and read back again. The shipped JSON config is written out and read back,
 * and font files are looked up in the host's Fonts folder. Comparisons go through J, so every
 * serialized property has to match.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using Alrato.DiG.CAD.Public.TextStyleManage.Models;
using Alrato.DiG.CAD.Public.TextStyleManage.Utils;
using Xunit;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace Alrato.DiG.Tests.CadPublic;

[Collection("Console")]
public class TextStyleManagerTests
{
    private static string J(object? o) => JsonSerializer.Serialize(o);

    [Fact]
    public void StyleAddedThenUpdated_ReadsBackItsSettings()
    {
        var doc = Application.DocumentManager.Open(Path.GetTempFileName(), false);
        var info = new TextStyleInfo
        {
            TextStyleTag = "DimTag", StyleMeaning = "标注", StyleName = "T_标注", FontName = "gbenor.shx",
            BigFontName = "gbcbig.shx", FontStyle = "常规", IsUseBigFont = true, Annotative = true, PaperOrientation = true,
            UpsideDown = true, Backwards = true, IsVertical = true, FontHeight = 3.5, FontHeightForPrint = 2.5,
            XScale = 0.7, ObliquingAngle = 15,
        };
        // The style is registered in the dictionary before it is added to the drawing.
        TextStyleManager.UpdateTextStyleDictionary(new List<TextStyleInfo> { info });
        Assert.False(TextStyleManager.CheckStyleExist(info.StyleName));
        Assert.True(TextStyleManager.AddStyleByStyleInfo(info));
        // A second add of the same name returns false.
        Assert.False(TextStyleManager.AddStyleByStyleInfo(info));
        var styles = TextStyleManager.GetExistStyles();
        // A fresh drawing holds only "Standard", so the new style is the second key.
        Assert.Equal(new[] { "Standard", "T_标注" }, styles.Keys);
        Assert.Equal(J(info), J(TextStyleManager.GetStyleInfoByObjectId(styles[info.StyleName])));

        // Every field changes: all flags are turned off, the big font is cleared, the height is 0
        // and the oblique angle is negative.
        info.FontName = "宋体"; info.FontStyle = "粗斜体"; info.BigFontName = ""; info.IsUseBigFont = false;
        info.Annotative = false; info.PaperOrientation = false; info.UpsideDown = false; info.Backwards = false;
        info.IsVertical = false; info.FontHeight = 0; info.XScale = 1; info.ObliquingAngle = -10;
        TextStyleManager.UpdateStyleByStyleModel(info);
        Assert.Equal(J(info), J(TextStyleManager.GetStyleInfoByObjectId(styles[info.StyleName])));
        // An id that is not a text style record gives null rather than an exception.
        Assert.Null(TextStyleManager.GetStyleInfoByObjectId(doc.Database.LayerTableId));
        doc.CloseAndDiscard();
    }

    [Fact]
    public void Config_WrittenAndReadBack_Equal()
    {
        var styles = TextStyleConfigUtil.GetStyleInfosFromJsonFile(TextStyleManager.DefaultConfigPath);
        Assert.NotEmpty(styles);
        // The Guid folder does not exist yet, so SetJsonFile must create it.
        var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + "/styles.json");
        TextStyleConfigUtil.SetJsonFile(styles, path);
        Assert.Equal(J(styles), J(TextStyleConfigUtil.GetStyleInfosFromJsonFile(path)));
    }

    [Fact]
    public void FindFontFile_InHostFontsFolder_ElseEmpty()
    {
        // Creates the Fonts folder beside the test binaries if it is missing; an empty file is
        // enough, since only its path is checked.
        var fonts = Directory.CreateDirectory(Path.Combine(AppContext.BaseDirectory, "Fonts")).FullName;
        File.WriteAllText(Path.Combine(fonts, "t_test.shx"), "");
        Assert.Equal(Path.Combine(fonts, "t_test.shx"), TextStyleUtil.FindFontFileByFontName("t_test.shx"));
        // An unknown font gives an empty string, not null.
        Assert.Equal("", TextStyleUtil.FindFontFileByFontName("t_none.shx"));
    }
}
