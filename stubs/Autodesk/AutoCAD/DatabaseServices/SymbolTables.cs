// Stands in for AutoCAD's .NET API (the host program, which can't be had here): the symbol tables of a drawing.
#nullable disable
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.GraphicsInterface;

namespace Autodesk.AutoCAD.DatabaseServices;

/// <summary>Records by name (case-insensitive); enumerates their ids.</summary>
public abstract class SymbolTable : DBObject, IEnumerable
{
    private List<ObjectId> _records = new();

    public bool Has(string name) => !Find(name).IsNull;

    public ObjectId this[string name] => Find(name) is { IsNull: false } id ? id : throw new Runtime.Exception($"eKeyNotFound: {name}");

    /// <summary>
    /// Adds even when the table was opened ForRead. AutoCAD instead throws eNotOpenForWrite unless
    /// the table is open for write.
    /// </summary>
    public ObjectId Add(SymbolTableRecord record)
    {
        if (Has(record.Name)) throw new Runtime.Exception($"eDuplicateRecordName: {record.Name}");
        var id = Database.Register(record);
        _records.Add(id);
        return id;
    }

    private ObjectId Find(string name) =>
        _records.FirstOrDefault(id => string.Equals(((SymbolTableRecord)id.Object).Name, name, StringComparison.OrdinalIgnoreCase));

    public SymbolTableEnumerator GetEnumerator() => new(_records.GetEnumerator());
    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
}

public sealed class SymbolTableEnumerator : IEnumerator
{
    private readonly IEnumerator<ObjectId> _ids;
    internal SymbolTableEnumerator(IEnumerator<ObjectId> ids) => _ids = ids;

    public ObjectId Current => _ids.Current;
    object IEnumerator.Current => Current;
    public bool MoveNext() => _ids.MoveNext();
    public void Reset() => _ids.Reset();
}

public abstract class SymbolTableRecord : DBObject
{
    public string Name { get; set; } = "";
}

public sealed class BlockTable : SymbolTable;

public sealed class LayerTable : SymbolTable;

public sealed class LinetypeTable : SymbolTable;

public sealed class TextStyleTable : SymbolTable;

/// <summary>A block; model space and paper space are the two every drawing has. Enumerates its entities' ids.</summary>
public sealed class BlockTableRecord : SymbolTableRecord, IEnumerable
{
    public const string ModelSpace = "*Model_Space";
    public const string PaperSpace = "*Paper_Space";
    private List<ObjectId> _entities = new();

    /// <summary>Puts the entity into this block's drawing; one without a layer goes on layer "0".</summary>
    public ObjectId AppendEntity(Entity entity)
    {
        // Appends even when the block was opened ForRead. AutoCAD instead throws eNotOpenForWrite
        // here too.
        var id = Database.Register(entity);
        if (entity.LayerId.IsNull) entity.LayerId = Database.Get<LayerTable>(Database.LayerTableId)["0"];
        _entities.Add(id);
        return id;
    }

    public BlockTableRecordEnumerator GetEnumerator() => new(_entities.GetEnumerator());
    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
}

public sealed class BlockTableRecordEnumerator : IEnumerator
{
    private readonly IEnumerator<ObjectId> _ids;
    internal BlockTableRecordEnumerator(IEnumerator<ObjectId> ids) => _ids = ids;

    public ObjectId Current => _ids.Current;
    object IEnumerator.Current => Current;
    public bool MoveNext() => _ids.MoveNext();
    public void Reset() => _ids.Reset();
}

public sealed class LayerTableRecord : SymbolTableRecord
{
    public Color Color { get; set; } = Color.FromColorIndex(ColorMethod.ByAci, 7);
    public ObjectId LinetypeObjectId { get; set; }
    public LineWeight LineWeight { get; set; } = LineWeight.ByLineWeightDefault;
    public bool IsPlottable { get; set; } = true;
    public Transparency Transparency { get; set; } = new(255);
    public string Description { get; set; } = "";
}

public sealed class LinetypeTableRecord : SymbolTableRecord;

public sealed class TextStyleTableRecord : SymbolTableRecord
{
    public string FileName { get; set; } = "";
    public string BigFontFileName { get; set; } = "";
    public double TextSize { get; set; }
    public double XScale { get; set; } = 1;
    /// <summary>In radians.</summary>
    public double ObliquingAngle { get; set; }
    public bool IsVertical { get; set; }
    /// <summary>2 = backwards, 4 = upside down.</summary>
    public byte FlagBits { get; set; }
    public FontDescriptor Font { get; set; } = new("", false, false, 0, 0);
}
