// Stands in for AutoCAD's .NET API (the host program, which can't be had here): prompt options, results and filters.
#nullable disable
using System.Collections.Generic;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.EditorInput;

public enum PromptStatus { OK, None, Cancel, Error, Keyword }

public abstract class PromptOptions(string message)
{
    public string Message { get; set; } = message;
}

/// <summary>
/// Has no AllowNone, AllowZero, AllowNegative or limit options, which AutoCAD's class has.
/// </summary>
public sealed class PromptIntegerOptions(string message) : PromptOptions(message)
{
    public int DefaultValue { get; set; }
    public bool UseDefaultValue { get; set; }
}

public sealed class PromptDoubleOptions(string message) : PromptOptions(message)
{
    public double DefaultValue { get; set; }
    public bool UseDefaultValue { get; set; }
}

public sealed class PromptPointOptions(string message) : PromptOptions(message);

public sealed class PromptKeywordOptions(string message) : PromptOptions(message)
{
    public bool AllowNone { get; set; }
    /// <summary>
    /// A plain list of strings. In AutoCAD this is a KeywordCollection of Keyword objects.
    /// </summary>
    public List<string> Keywords { get; } = new();
}

public class PromptResult
{
    internal PromptResult(PromptStatus status, string stringResult) { Status = status; StringResult = stringResult; }
    public PromptStatus Status { get; }
    public string StringResult { get; }
}

public sealed class PromptIntegerResult : PromptResult
{
    internal PromptIntegerResult(PromptStatus status, int value) : base(status, null) => Value = value;
    public int Value { get; }
}

public sealed class PromptDoubleResult : PromptResult
{
    internal PromptDoubleResult(PromptStatus status, double value) : base(status, null) => Value = value;
    public double Value { get; }
}

public sealed class PromptPointResult : PromptResult
{
    internal PromptPointResult(PromptStatus status, Point3d value) : base(status, null) => Value = value;
    public Point3d Value { get; }
}

public sealed class PromptSelectionResult
{
    internal PromptSelectionResult(PromptStatus status, SelectionSet value) { Status = status; Value = value; }
    public PromptStatus Status { get; }
    public SelectionSet Value { get; }
}

public sealed class SelectionSet
{
    private readonly ObjectId[] _ids;
    internal SelectionSet(ObjectId[] ids) => _ids = ids;
    public int Count => _ids.Length;
    public ObjectId[] GetObjectIds() => (ObjectId[])_ids.Clone();
}

/// <summary>Group codes that an entity must all match: DxfCode.Start (type names) and DxfCode.LayerName,
/// each a comma list, case-insensitive.</summary>
public sealed class SelectionFilter(TypedValue[] values)
{
    internal TypedValue[] Values { get; } = values;
}
