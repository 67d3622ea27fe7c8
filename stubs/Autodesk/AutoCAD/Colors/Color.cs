// Stands in for AutoCAD's .NET API (the host program, which can't be had here): colours and transparency.
#nullable disable
namespace Autodesk.AutoCAD.Colors;

public enum ColorMethod { ByLayer = 192, ByBlock, ByColor, ByAci }

public sealed class Color
{
    private Color(ColorMethod method, short index) { ColorMethod = method; ColorIndex = index; }

    public ColorMethod ColorMethod { get; }
    /// <summary>The AutoCAD colour index (ACI): 1–255, 0 by block, 256 by layer.</summary>
    public short ColorIndex { get; }

    public static Color FromColorIndex(ColorMethod colorMethod, short colorIndex) => new(colorMethod, colorIndex);
}

/// <summary>Alpha 255 is opaque, 0 fully transparent.</summary>
public readonly struct Transparency(byte alpha)
{
    public byte Alpha { get; } = alpha;
}
