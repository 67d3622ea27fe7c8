/*
 * Tags the code uses to find its layers: each names a row of the layer sheet (its layerTag column).
 */
namespace Alrato.DiG.CAD.Public.LayerManage;

public enum LayerTags
{
    PanelTag,
    OutlineTag,
}
