// The plug-in's command-line work on a stand-in drawing: the prompt helpers, DiGLayerManagTest,
// DiGOutline's builder and the document handler.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using Alrato.DiG.CAD.Main.AcadHandlers;
using Alrato.DiG.CAD.Main.Cmds;
using Alrato.DiG.CAD.Main.Cmds.Base;
using Alrato.DiG.CAD.Main.Diagnostics;
using Alrato.DiG.CAD.Main.Services;
using Alrato.DiG.CAD.Public.LayerManage;
using Alrato.DiG.CAD.Public.LayerManage.Utils;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using H.Pipes;
using H.Pipes.Args;
using Xunit;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace Alrato.DiG.Tests.Main;

/// <summary>
/// Shares the "Console" collection because these tests swap Console streams and use the document
/// manager and LayerManager's rows.
/// </summary>
[Collection("Console")]
public sealed class CommandLineTests : IDisposable
{
    /// <summary>
    /// The original streams are kept so Dispose can restore them.
    /// </summary>
    private readonly TextReader _in = Console.In;
    private readonly TextWriter _out = Console.Out;
    private readonly StringWriter _output = new();
    /// <summary>
    /// GetTempFileName creates an empty file, which is opened as the drawing and deleted in
    /// Dispose.
    /// </summary>
    private readonly string _file = Path.GetTempFileName();
    private readonly Document _doc;

    public CommandLineTests()
    {
        Console.SetOut(_output);
        _doc = Application.DocumentManager.Open(_file, false);
    }

    public void Dispose()
    {
        // The document-handler test closes the document itself, so the close is skipped when the
        // document is no longer listed.
        if (Application.DocumentManager.Cast<Document>().Contains(_doc)) _doc.CloseAndDiscard();
        Console.SetIn(_in);
        Console.SetOut(_out);
        File.Delete(_file);
    }

    /// <summary>
    /// Exposes PromptBuilder's protected prompt helpers; Build returns true and the tests call only
    /// the three helpers.
    /// </summary>
    private sealed class Prompts(Document document) : PromptBuilder(document)
    {
        public override bool Build() => true;
        public DayOfWeek Day() => PromptEnum("星期", DayOfWeek.Monday);
        public Point3d Point() => PromptPostion("点");
        public int Int() => PromptInt("数");
    }

    /// <summary>
    /// Records each string written to it; handlers added to MessageReceived are dropped, since
    /// nothing is ever received.
    /// </summary>
    private sealed class Recorder : IPipeConnection<string>
    {
        public List<string> Sent { get; } = new();
        public event EventHandler<ConnectionMessageEventArgs<string>>? MessageReceived { add { } remove { } }
        public Task WriteAsync(string value, CancellationToken cancellationToken = default)
        {
            Sent.Add(value);
            return Task.CompletedTask;
        }
        public ValueTask DisposeAsync() => ValueTask.CompletedTask;
    }

    /// <summary>
    /// Returns the layer of every model-space entity, casting each one to Line, so model space must
    /// hold only lines.
    /// </summary>
    private string[] LineLayers()
    {
        var db = _doc.Database;
        using var tr = db.TransactionManager.StartTransaction();
        var modelSpace = (BlockTableRecord)tr.GetObject(((BlockTable)tr.GetObject(db.BlockTableId, OpenMode.ForRead))[BlockTableRecord.ModelSpace], OpenMode.ForWrite);
        return modelSpace.Cast<ObjectId>().Select(id => ((Line)tr.GetObject(id, OpenMode.ForRead)).Layer).ToArray();
    }

    private bool HasLayer(string name)
    {
        using var tr = _doc.Database.TransactionManager.StartTransaction();
        return ((LayerTable)tr.GetObject(_doc.Database.LayerTableId, OpenMode.ForRead)).Has(name);
    }

    [Fact]
    public void PromptHelpers_RejectAnEnumValueOutOfRange_DropZ_AndThrowOnCancel()
    {
        var prompts = new Prompts(_doc);
        // One input line per prompt: "9" for the first Day, an empty line for the second, and
        // "1,2,3" for Point; nothing is left for Int.
        Console.SetIn(new StringReader("9\n\n1,2,3\n"));
        var e = Assert.Throws<Exception>(() => prompts.Day());
        // DayOfWeek runs from 0 to 6, so 9 is refused and the message lists the allowed numbers.
        Assert.Equal("非法值, 请输入以下值中的一个：0,1,2,3,4,5,6", e.Message);
        // An empty line takes the default, Monday.
        Assert.Equal(DayOfWeek.Monday, prompts.Day());
        // The z of 3 is dropped, giving (1, 2, 0).
        Assert.Equal(new Point3d(1, 2, 0), prompts.Point());
        // With the input used up, the prompt ends as Cancel, and the helper throws PromptException
        // with that status.
        Assert.Equal(PromptStatus.Cancel, Assert.Throws<PromptException>(() => prompts.Int()).Status);
    }

    [Fact]
    public void DiGLayerManagTest_MakesThePanelLayerAndDrawsALineOnIt()
    {
        // The name comes from the shipped PanelTag row.
        var layer = LayerManager.GetLayerInfoByTag(LayerTags.PanelTag)!.layerName;
        new LayerManageTestCmd().Run();
        Assert.True(HasLayer(layer));
        Assert.Equal(new[] { layer }, LineLayers());
    }

    [Fact]
    public void DiGOutlineBuilder_PutsTheLinesOnTheOutlineLayer_NoneChangesNothing()
    {
        var layer = LayerManager.GetLayerInfoByTag(LayerTags.OutlineTag)!.layerName;
        // With no lines, Build returns false and creates no outline layer.
        Assert.False(new OutLineCommand.OutlineBuilder(_doc).Build());
        Assert.False(HasLayer(layer));

        using (var tr = _doc.Database.TransactionManager.StartTransaction())
        {
            var modelSpace = (BlockTableRecord)tr.GetObject(((BlockTable)tr.GetObject(_doc.Database.BlockTableId, OpenMode.ForRead))[BlockTableRecord.ModelSpace], OpenMode.ForWrite);
            // Two lines, of lengths 1 and 2.
            for (var i = 1; i <= 2; i++)
            {
                var line = new Line(new Point3d(0, 0, 0), new Point3d(i, 0, 0));
                modelSpace.AppendEntity(line);
                tr.AddNewlyCreatedDBObject(line, true);
            }
            tr.Commit();
        }
        Assert.True(new OutLineCommand.OutlineBuilder(_doc).Build());
        Assert.Equal(new[] { layer, layer }, LineLayers());
        // The message reports the count of lines moved, here 2.
        Assert.Contains("已将2条直线定义为轮廓线", _output.ToString());
    }

    [Fact]
    public void DocumentsHandler_TellsTheDesktopWhenADrawingCloses()
    {
        var connection = new Recorder();
        var client = new DesktopActionServiceClient();
        client.Initialize(connection);
        // The handler is started after the client has the recorder, so closing the document below
        // sends exactly one message through it.
        new DocumentsHandler(client, null).Start();
        _doc.CloseAndDiscard();

        var sent = JsonDocument.Parse(Assert.Single(connection.Sent)).RootElement;
        Assert.Equal("FileClosedInCad", sent.GetProperty("Name").GetString());
        // The property name is read with the spelling used in the message.
        var message = sent.GetProperty("CadFileColoedMessage");
        // The closed file is reported by its full path, along with this process's id.
        Assert.Equal(Path.GetFullPath(_file), message.GetProperty("File").GetString());
        Assert.Equal(Environment.ProcessId, message.GetProperty("ProcessId").GetInt32());
    }
}
