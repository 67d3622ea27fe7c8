// Stands in for AutoCAD's .NET API (the host program, which can't be had here): open drawings.
#nullable disable
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;

namespace Autodesk.AutoCAD.ApplicationServices;

/// <summary>An open drawing: its file name, command line and in-memory database.</summary>
public sealed class Document
{
    internal Document(string name)
    {
        Name = name;
        Database = new Database();
        Editor = new Editor(this);
    }

    public string Name { get; }
    public Editor Editor { get; }
    public Database Database { get; }

    /// <summary>Takes the command lock until disposed.</summary>
    public DocumentLock LockDocument() => new();

    /// <summary>Queues the command text; the host runs it once the current command ends.</summary>
    public void SendStringToExecute(string command, bool activate, bool wrapUpInactiveDoc, bool echoCommand)
    {
        if (echoCommand) Console.WriteLine(command);
        Core.Application.CommandQueue.Enqueue(command);
    }

    public void CloseAndDiscard() => Core.Application.DocumentManager.Close(this);
}

public sealed class DocumentLock : IDisposable
{
    internal DocumentLock() => Monitor.Enter(Core.Application.CommandLock);
    public void Dispose() => Monitor.Exit(Core.Application.CommandLock);
}

public sealed class DocumentCollection : IEnumerable
{
    private readonly List<Document> _documents = new();

    public Document MdiActiveDocument { get; set; }
    public int Count => _documents.Count;

    public event DocumentDestroyedEventHandler DocumentDestroyed;

    /// <summary>Opens an existing file as a new empty drawing and makes it the active document.</summary>
    public Document Open(string fileName, bool forReadOnly)
    {
        if (!File.Exists(fileName)) throw new Runtime.Exception($"eFileNotFound: {fileName}");
        var document = new Document(Path.GetFullPath(fileName));
        _documents.Add(document);
        return MdiActiveDocument = document;
    }

    internal void Close(Document document)
    {
        _documents.Remove(document);
        if (MdiActiveDocument == document) MdiActiveDocument = _documents.LastOrDefault();
        DocumentDestroyed?.Invoke(this, new DocumentDestroyedEventArgs(document.Name));
    }

    public IEnumerator GetEnumerator() => _documents.GetEnumerator();
}

public delegate void DocumentDestroyedEventHandler(object sender, DocumentDestroyedEventArgs e);

public sealed class DocumentDestroyedEventArgs(string fileName) : EventArgs
{
    public string FileName { get; } = fileName;
}
