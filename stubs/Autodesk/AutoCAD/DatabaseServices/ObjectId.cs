// Stands in for AutoCAD's .NET API (the host program, which can't be had here): object ids and the small value types.
#nullable disable
namespace Autodesk.AutoCAD.DatabaseServices;

/// <summary>Names one object of one drawing by its handle.</summary>
public readonly struct ObjectId : System.IEquatable<ObjectId>
{
    internal ObjectId(Database database, long handle) { Database = database; Handle = handle; }

    internal Database Database { get; }
    internal long Handle { get; }
    internal DBObject Object => Database.Objects.TryGetValue(Handle, out var o) ? o
        : throw new Runtime.Exception(IsNull ? "eNullObjectId" : "eInvalidObjectId");

    public static ObjectId Null => default;
    public bool IsNull => Handle == 0;

    public bool Equals(ObjectId other) => Handle == other.Handle && Database == other.Database;
    public override bool Equals(object obj) => obj is ObjectId id && Equals(id);
    public override int GetHashCode() => Handle.GetHashCode();
    public static bool operator ==(ObjectId a, ObjectId b) => a.Equals(b);
    public static bool operator !=(ObjectId a, ObjectId b) => !a.Equals(b);
    public override string ToString() => $"({Handle})";
}

public enum OpenMode { ForRead, ForWrite, ForNotify }

public enum AnnotativeStates { NotApplicable, True, False }

public enum PaperOrientationStates { NotApplicable, True, False }

public enum DxfCode { Start = 0, LayerName = 8 }

/// <summary>A DXF group code with its value, as selection filters use them.</summary>
public readonly struct TypedValue(int typeCode, object value)
{
    public short TypeCode { get; } = (short)typeCode;
    public object Value { get; } = value;
}

public enum LineWeight
{
    ByLineWeightDefault = -3, ByBlock = -2, ByLayer = -1,
    LineWeight000 = 0, LineWeight005 = 5, LineWeight009 = 9, LineWeight013 = 13, LineWeight015 = 15,
    LineWeight018 = 18, LineWeight020 = 20, LineWeight025 = 25, LineWeight030 = 30, LineWeight035 = 35,
    LineWeight040 = 40, LineWeight050 = 50, LineWeight053 = 53, LineWeight060 = 60, LineWeight070 = 70,
    LineWeight080 = 80, LineWeight090 = 90, LineWeight100 = 100, LineWeight106 = 106, LineWeight120 = 120,
    LineWeight140 = 140, LineWeight158 = 158, LineWeight200 = 200, LineWeight211 = 211,
}
