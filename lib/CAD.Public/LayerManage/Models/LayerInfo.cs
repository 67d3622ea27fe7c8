/*
 * One row of the layer sheet: a layer and the properties it gets in the drawing.
 */
namespace Alrato.DiG.CAD.Public.LayerManage.Models;

public class LayerInfo
{
    public string groupName { get; set; } = "";
    /// <summary>A LayerTags member name, or empty for a layer no code looks up.</summary>
    public string layerTag { get; set; } = "";
    public string layerName { get; set; } = "";
    public string layerLabel { get; set; } = "";
    /// <summary>ACI colour index as text.</summary>
    public string layerColor { get; set; } = "";
    public string lineType { get; set; } = "";
    public string layerExplain { get; set; } = "";
    /// <summary>Short line weight name, e.g. "0.25" (see LineWeightEnumConvert).</summary>
    public string lineWidth { get; set; } = "";
    public bool isPrint { get; set; }
    /// <summary>Transparency in percent, 0–90.</summary>
    public int transparence { get; set; }
}
