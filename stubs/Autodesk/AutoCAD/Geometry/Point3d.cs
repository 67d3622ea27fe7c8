// Stands in for AutoCAD's .NET API (the host program, which can't be had here): a 3D point.
using System.Globalization;

namespace Autodesk.AutoCAD.Geometry;

public readonly struct Point3d(double x, double y, double z)
{
    public double X { get; } = x;
    public double Y { get; } = y;
    public double Z { get; } = z;

    public override string ToString() => string.Create(CultureInfo.InvariantCulture, $"({X},{Y},{Z})");
}
