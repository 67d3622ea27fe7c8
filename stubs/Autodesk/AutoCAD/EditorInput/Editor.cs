// Stands in for AutoCAD's .NET API (the host program, which can't be had here): the command line of a document.
#nullable disable
using System;
using System.Globalization;
using System.Linq;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.EditorInput;

/// <summary>Messages go to the console; each prompt reads one console line: empty = the default or None,
/// end of input = Cancel, text that doesn't fit = Error.</summary>
public sealed class Editor
{
    private readonly Document _document;
    internal Editor(Document document) => _document = document;

    public void WriteMessage(string message) => Console.Write(message);
    public void WriteMessage(string format, params object[] args) => Console.Write(format, args);

    public PromptIntegerResult GetInteger(PromptIntegerOptions options)
    {
        var (status, text) = Ask(options.Message, options.UseDefaultValue ? options.DefaultValue.ToString(CultureInfo.InvariantCulture) : null);
        int value = 0;
        // Text that is not an integer gives Error after one try. AutoCAD instead prompts again
        // until it gets an integer or the user cancels.
        if (status == PromptStatus.OK && !int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out value)) status = PromptStatus.Error;
        return new(status, value);
    }

    public PromptDoubleResult GetDouble(PromptDoubleOptions options)
    {
        var (status, text) = Ask(options.Message, options.UseDefaultValue ? options.DefaultValue.ToString(CultureInfo.InvariantCulture) : null);
        double value = 0;
        if (status == PromptStatus.OK && !double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out value)) status = PromptStatus.Error;
        return new(status, value);
    }

    /// <summary>Reads "x,y" or "x,y,z".</summary>
    public PromptPointResult GetPoint(PromptPointOptions options)
    {
        var (status, text) = Ask(options.Message, null);
        var parts = status == PromptStatus.OK ? text.Split(',') : [];
        var xyz = new double[3];
        if (status == PromptStatus.OK && (parts.Length is < 2 or > 3
            || !parts.Select((p, i) => double.TryParse(p, NumberStyles.Float, CultureInfo.InvariantCulture, out xyz[i])).All(ok => ok)))
            status = PromptStatus.Error;
        return new(status, new Point3d(xyz[0], xyz[1], xyz[2]));
    }

    /// <summary>The answer must be one of the keywords (any case); the result is the keyword as listed.</summary>
    public PromptResult GetKeywords(PromptKeywordOptions options)
    {
        var (status, text) = Ask($"{options.Message} [{string.Join("/", options.Keywords)}]", null);
        // Only the whole keyword matches. AutoCAD also takes the keyword's capitalised part, so
        // "E" for "Exit" gives Error here.
        var keyword = options.Keywords.FirstOrDefault(k => k.Equals(text, StringComparison.OrdinalIgnoreCase));
        if (status == PromptStatus.OK && keyword == null) status = PromptStatus.Error;
        if (status == PromptStatus.None && !options.AllowNone) status = PromptStatus.Error;
        return new(status, keyword);
    }

    public PromptSelectionResult GetSelection() => GetSelection(new SelectionFilter([]));

    /// <summary>Takes every entity in model space that the filter lets through; none is an Error.</summary>
    public PromptSelectionResult GetSelection(SelectionFilter filter)
    {
        // Nothing is asked of the user. AutoCAD's GetSelection has the user pick the objects.
        var db = _document.Database;
        var modelSpace = db.Get<BlockTableRecord>(db.Get<BlockTable>(db.BlockTableId)[BlockTableRecord.ModelSpace]);
        var ids = modelSpace.Cast<ObjectId>().Where(id => filter.Values.All(v => Matches(db.Get<Entity>(id), v))).ToArray();
        return ids.Length == 0 ? new(PromptStatus.Error, null) : new(PromptStatus.OK, new SelectionSet(ids));
    }

    private static bool Matches(Entity entity, TypedValue value)
    {
        var text = (DxfCode)value.TypeCode switch
        {
            DxfCode.Start => entity.GetType().Name,
            DxfCode.LayerName => entity.Layer,
            _ => throw new NotSupportedException($"Selection filter code {value.TypeCode}"),
        };
        // Names match only whole, after splitting on commas. AutoCAD matches them as wildcard
        // patterns, so "*" or "L*" select nothing in this stub.
        return $"{value.Value}".Split(',').Any(n => n.Trim().Equals(text, StringComparison.OrdinalIgnoreCase));
    }

    private static (PromptStatus, string) Ask(string message, string defaultValue)
    {
        Console.Write(defaultValue == null ? $"{message} " : $"{message} <{defaultValue}> ");
        var line = Console.ReadLine()?.Trim();
        if (line == null) return (PromptStatus.Cancel, null);
        if (line.Length > 0) return (PromptStatus.OK, line);
        return defaultValue == null ? (PromptStatus.None, null) : (PromptStatus.OK, defaultValue);
    }
}
