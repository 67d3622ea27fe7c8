/*
 * One text style of the text-style config: the style in the drawing plus its tag, meaning and print height.
 */
namespace Alrato.DiG.CAD.Public.TextStyleManage.Models;

public class TextStyleInfo
{
    public string TextStyleTag { get; set; } = "";
    public string StyleMeaning { get; set; } = "";
    public string StyleName { get; set; } = "";
    /// <summary>An SHX file name ("gbenor.shx") or a TrueType face name ("宋体").</summary>
    public string FontName { get; set; } = "";
    public string BigFontName { get; set; } = "";
    /// <summary>常规, 粗体, 斜体 or 粗斜体 (TrueType only).</summary>
    public string FontStyle { get; set; } = "";
    public bool IsUseBigFont { get; set; }
    public bool Annotative { get; set; }
    public bool PaperOrientation { get; set; }
    public bool UpsideDown { get; set; }
    public bool Backwards { get; set; }
    public bool IsVertical { get; set; }
    public double FontHeight { get; set; }
    public double FontHeightForPrint { get; set; }
    /// <summary>Width factor.</summary>
    public double XScale { get; set; }
    /// <summary>In degrees.</summary>
    public double ObliquingAngle { get; set; }
}
