/*
 * Pairs a text style's display name with its drawing-database object id.
 */
using Autodesk.AutoCAD.DatabaseServices;

namespace Alrato.DiG.CAD.Main.TextStyleManage.Models;

public class TextStyleMenuItem
{
    public string TextStyleName { get; set; }

    public ObjectId ObjectId { get; set; }
}
