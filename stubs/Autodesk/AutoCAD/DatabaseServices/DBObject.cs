// Stands in for AutoCAD's .NET API (the host program, which can't be had here): drawing objects and entities.
#nullable disable
using System;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.DatabaseServices;

public abstract class DBObject : IDisposable
{
    public ObjectId ObjectId { get; internal set; }
    public Database Database { get; internal set; }

    /// <summary>Objects here are always writable, so this only keeps the caller's flow.</summary>
    public void UpgradeOpen() { }

    private bool _paperOrientation;
    public AnnotativeStates Annotative { get; set; }
    /// <summary>Applies to annotative objects only.</summary>
    public PaperOrientationStates PaperOrientation => Annotative != AnnotativeStates.True ? PaperOrientationStates.NotApplicable
        : _paperOrientation ? PaperOrientationStates.True : PaperOrientationStates.False;
    public void SetPaperOrientation(bool value) => _paperOrientation = value;

    public void Dispose() { }
}

public abstract class Entity : DBObject
{
    public Color Color { get; set; } = Color.FromColorIndex(ColorMethod.ByLayer, 256);
    public ObjectId LayerId { get; set; }

    /// <summary>The layer must be in the drawing's layer table (the working drawing's until the entity is added).</summary>
    public string Layer
    {
        get => LayerId.IsNull ? "" : ((SymbolTableRecord)LayerId.Object).Name;
        set => LayerId = Db.Get<LayerTable>(Db.LayerTableId)[value];
    }

    private Database Db => Database ?? HostApplicationServices.WorkingDatabase ?? throw new Runtime.Exception("eNoDatabase");

    /// <summary>Takes the current layer and colour by layer from the drawing.</summary>
    public void SetDatabaseDefaults()
    {
        LayerId = Db.Clayer;
        Color = Color.FromColorIndex(ColorMethod.ByLayer, 256);
    }
}

public sealed class Line(Point3d start, Point3d end) : Entity
{
    public Point3d StartPoint { get; set; } = start;
    public Point3d EndPoint { get; set; } = end;
}
