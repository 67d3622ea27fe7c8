/*
 * Line weights between AutoCAD's enum names ("LineWeight025") and the short names the layer sheet
 * shows ("0.25"). ByLayer, ByBlock and ByLineWeightDefault keep their names.
 */
using System;
using System.Globalization;
using Autodesk.AutoCAD.DatabaseServices;

namespace Alrato.DiG.CAD.Public.LayerManage.Utils;

public static class LineWeightEnumConvert
{
    private const string Prefix = "LineWeight";

    public static string GetSimNameFromEnumName(string enumName) =>
        enumName.StartsWith(Prefix, StringComparison.Ordinal)
            ? (int.Parse(enumName.Substring(Prefix.Length), CultureInfo.InvariantCulture) / 100.0).ToString("0.00", CultureInfo.InvariantCulture)
            : enumName;

    /// <summary>The enum value for a short name; throws for a weight AutoCAD doesn't have.</summary>
    public static LineWeight GetEnumFromSimName(string simName)
    {
        string name = simName.Length > 0 && char.IsDigit(simName[0])
            ? Prefix + ((int)Math.Round(double.Parse(simName, CultureInfo.InvariantCulture) * 100)).ToString("000", CultureInfo.InvariantCulture)
            : simName;
        return Enum.IsDefined(typeof(LineWeight), name)
            ? (LineWeight)Enum.Parse(typeof(LineWeight), name)
            : throw new ArgumentException($"未知线宽: {simName}");
    }
}
