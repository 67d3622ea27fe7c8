// Stands in for AutoCAD's .NET API (the host program, which can't be had here): the main window and palettes.
#nullable disable
using System;

namespace Autodesk.AutoCAD.Windows;

/// <summary>AutoCAD's main window; there is none here, so its handle is zero (no owner).</summary>
public sealed class Window
{
    public IntPtr Handle => IntPtr.Zero;
}

public sealed class PaletteSet(string name)
{
    /// <summary>The id lets AutoCAD keep the palette's place between sessions; nothing is kept here.</summary>
    public PaletteSet(string name, Guid id) : this(name) { }

    public string Name { get; } = name;
    public bool Visible { get; set; }

    public Palette AddVisual(string name, System.Windows.Media.Visual control) => new(name);
}

public sealed class Palette
{
    internal Palette(string name) => Name = name;
    public string Name { get; }
}
