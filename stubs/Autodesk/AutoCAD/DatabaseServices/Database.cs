// Stands in for AutoCAD's .NET API (the host program, which can't be had here): an in-memory drawing and its transactions.
#nullable disable
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace Autodesk.AutoCAD.DatabaseServices;

public sealed class Database
{
    private static readonly string[] KnownLinetypes = new[] { "DASHED", "HIDDEN", "CENTER", "DOT", "DASHDOT", "PHANTOM" }
        .SelectMany(n => new[] { n, n + "2", n + "X2" }).Append("Continuous").ToArray();
    internal readonly Dictionary<long, DBObject> Objects = new();
    private long _nextHandle = 1;

    /// <summary>A new drawing: model and paper space, layer "0", linetypes ByBlock/ByLayer/Continuous, style "Standard".</summary>
    internal Database()
    {
        TransactionManager = new TransactionManager(this);
        BlockTableId = Register(new BlockTable());
        LayerTableId = Register(new LayerTable());
        TextStyleTableId = Register(new TextStyleTable());
        LinetypeTableId = Register(new LinetypeTable());
        Get<BlockTable>(BlockTableId).Add(new BlockTableRecord { Name = BlockTableRecord.ModelSpace });
        Get<BlockTable>(BlockTableId).Add(new BlockTableRecord { Name = BlockTableRecord.PaperSpace });
        var linetypes = Get<LinetypeTable>(LinetypeTableId);
        foreach (var name in new[] { "ByBlock", "ByLayer", "Continuous" })
            linetypes.Add(new LinetypeTableRecord { Name = name });
        Clayer = Get<LayerTable>(LayerTableId).Add(new LayerTableRecord { Name = "0", LinetypeObjectId = linetypes["Continuous"] });
        Get<TextStyleTable>(TextStyleTableId).Add(new TextStyleTableRecord { Name = "Standard", FileName = "txt" });
    }

    public ObjectId BlockTableId { get; }
    public ObjectId LayerTableId { get; }
    public ObjectId TextStyleTableId { get; }
    public ObjectId LinetypeTableId { get; }
    /// <summary>The current layer.</summary>
    public ObjectId Clayer { get; set; }
    public TransactionManager TransactionManager { get; }

    /// <summary>Adds the named linetype (Continuous, DASHED, HIDDEN, CENTER, DOT, DASHDOT, PHANTOM and their *2 / *X2
    /// forms, as acad.lin has them); one already in the drawing stays as it is.</summary>
    public void LoadLineTypeFile(string linetypeName, string fileName)
    {
        var name = KnownLinetypes.FirstOrDefault(n => n.Equals(linetypeName, StringComparison.OrdinalIgnoreCase))
            ?? throw new Runtime.Exception($"eUndefinedLineType: {linetypeName} ({fileName})");
        var table = Get<LinetypeTable>(LinetypeTableId);
        if (!table.Has(name)) table.Add(new LinetypeTableRecord { Name = name });
    }

    internal ObjectId Register(DBObject obj)
    {
        if (obj.Database != null) throw new Runtime.Exception("eAlreadyInDb");
        obj.Database = this;
        obj.ObjectId = new ObjectId(this, _nextHandle++);
        Objects[obj.ObjectId.Handle] = obj;
        return obj.ObjectId;
    }

    internal T Get<T>(ObjectId id) where T : DBObject => (T)id.Object;
}

public sealed class TransactionManager
{
    private readonly Database _database;
    internal TransactionManager(Database database) => _database = database;

    public Transaction StartTransaction() => new(_database);
}

/// <summary>Keeps a copy of the drawing as it was at the start; Abort, or Dispose without Commit, puts it back.</summary>
public sealed class Transaction : IDisposable
{
    private readonly Database _database;
    private readonly ObjectId _clayer;
    private Dictionary<long, DBObject> _snapshot;

    internal Transaction(Database database)
    {
        _database = database;
        _clayer = database.Clayer;
        _snapshot = database.Objects.ToDictionary(p => p.Key, p => Copy(p.Value, (DBObject)RuntimeHelpers.GetUninitializedObject(p.Value.GetType())));
    }

    public DBObject GetObject(ObjectId id, OpenMode mode) =>
        id.Database == _database ? id.Object : throw new Runtime.Exception("eWrongDatabase");

    /// <summary>The object is already in the drawing (AppendEntity / SymbolTable.Add put it there); this checks so.</summary>
    public void AddNewlyCreatedDBObject(DBObject obj, bool add)
    {
        if (add && obj.Database != _database) throw new Runtime.Exception("eNotInDatabase");
    }

    public void Commit() => _snapshot = null;

    public void Abort()
    {
        if (_snapshot == null) return;
        foreach (var handle in _database.Objects.Keys.Where(h => !_snapshot.ContainsKey(h)).ToList())
            _database.Objects.Remove(handle);
        foreach (var (handle, copy) in _snapshot)
            Copy(copy, _database.Objects[handle]);
        _database.Clayer = _clayer;
        _snapshot = null;
    }

    public void Dispose() => Abort();

    private static DBObject Copy(DBObject from, DBObject to)
    {
        for (var t = from.GetType(); t != typeof(object); t = t.BaseType!)
            foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                f.SetValue(to, f.GetValue(from) is List<ObjectId> list ? new List<ObjectId>(list) : f.GetValue(from));
        return to;
    }
}

public static class HostApplicationServices
{
    /// <summary>The active document's drawing.</summary>
    public static Database WorkingDatabase => ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument?.Database;
}
