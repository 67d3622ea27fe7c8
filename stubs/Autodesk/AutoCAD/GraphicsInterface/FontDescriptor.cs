// Stands in for AutoCAD's .NET API (the host program, which can't be had here): a TrueType font choice.
#nullable disable
namespace Autodesk.AutoCAD.GraphicsInterface;

public readonly struct FontDescriptor(string typeFace, bool bold, bool italic, int characterSet, int pitchAndFamily)
{
    public string TypeFace { get; } = typeFace;
    public bool Bold { get; } = bold;
    public bool Italic { get; } = italic;
    public int CharacterSet { get; } = characterSet;
    public int PitchAndFamily { get; } = pitchAndFamily;
}
