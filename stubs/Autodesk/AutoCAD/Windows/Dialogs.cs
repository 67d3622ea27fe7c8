// Stands in for AutoCAD's .NET API (the host program, which can't be had here): colour, line weight and open-file dialogs.
// Each prints its question and reads one console line; empty or end of input is Cancel.
#nullable disable
using System;
using System.Globalization;
using System.IO;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.DatabaseServices;
using DialogResult = System.Windows.Forms.DialogResult;

namespace Autodesk.AutoCAD.Windows;

public sealed class ColorDialog
{
    [Flags]
    public enum ColorTabs { ACITab = 1, TrueColorTab = 2, ColorBookTab = 4 }

    public Color Color { get; set; } = Color.FromColorIndex(ColorMethod.ByAci, 7);
    public bool IncludeByBlockByLayer { get; set; }
    /// <summary>The console dialog has only the index (ACI) question.</summary>
    public void SetDialogTabs(ColorTabs tabs) { }

    /// <summary>Reads a colour index: 1–255, or 0 (by block) / 256 (by layer) when IncludeByBlockByLayer.</summary>
    public DialogResult ShowDialog()
    {
        var min = IncludeByBlockByLayer ? 0 : 1;
        var line = Dialog.Ask($"Color index ({min}-{(min == 0 ? 256 : 255)}) <{Color.ColorIndex}>: ");
        if (!short.TryParse(line, out var index) || index < min || index > (min == 0 ? 256 : 255)) return DialogResult.Cancel;
        Color = Color.FromColorIndex(index switch { 0 => ColorMethod.ByBlock, 256 => ColorMethod.ByLayer, _ => ColorMethod.ByAci }, index);
        return DialogResult.OK;
    }
}

public sealed class LineWeightDialog
{
    public LineWeight LineWeight { get; set; } = LineWeight.ByLayer;

    /// <summary>Reads a weight in millimetres ("0.25") or its name ("LineWeight025", "ByLayer").</summary>
    public DialogResult ShowDialog()
    {
        var line = Dialog.Ask($"Line weight (mm) <{LineWeight}>: ");
        LineWeight weight;
        if (double.TryParse(line, NumberStyles.Float, CultureInfo.InvariantCulture, out var mm)) weight = (LineWeight)(int)Math.Round(mm * 100);
        else if (!Enum.TryParse(line, true, out weight)) return DialogResult.Cancel;
        if (!Enum.IsDefined(weight)) return DialogResult.Cancel;
        LineWeight = weight;
        return DialogResult.OK;
    }
}

public sealed class OpenFileDialog
{
    [Flags]
    public enum OpenFileDialogFlags { NoShowReadOnly = 1 }

    private readonly string _title, _extension;

    /// <summary>The dialog name and flags only shape AutoCAD's window; the console dialog has no use for them.</summary>
    public OpenFileDialog(string title, string defaultName, string extension, string dialogName, OpenFileDialogFlags flags)
    {
        _title = title;
        _extension = extension;
        Filename = defaultName ?? "";
    }

    public string Filename { get; private set; }

    /// <summary>Reads the path of an existing file.</summary>
    public DialogResult ShowDialog()
    {
        var line = Dialog.Ask($"{_title} (*.{_extension}) <{Filename}>: ");
        if (!File.Exists(line)) return DialogResult.Cancel;
        Filename = Path.GetFullPath(line);
        return DialogResult.OK;
    }
}

internal static class Dialog
{
    internal static string Ask(string question)
    {
        Console.Write(question);
        return Console.ReadLine()?.Trim();
    }
}
