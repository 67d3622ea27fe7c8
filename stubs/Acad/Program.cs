// Stands in for AutoCAD itself, the host program (it can't be had here).
// Usage: Acad <drawing> [plug-in dll]. Opens the drawing as the active document, loads the plug-in
// (Alrato.DiG.CAD.Main.dll beside this program unless another path is given), calls its
// IExtensionApplication.Initialize, then runs the [CommandMethod] named on each typed line and the
// commands Document.SendStringToExecute queued. At end of input it closes the documents and calls Terminate.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.Runtime;

if (args.Length == 0 || !File.Exists(args[0]))
{
    Console.Error.WriteLine("Usage: Acad <existing drawing file> [plug-in dll]");
    return 1;
}
Application.DocumentManager.Open(args[0], false);

var commands = new Dictionary<string, MethodInfo>(StringComparer.OrdinalIgnoreCase);
IExtensionApplication? app = null;
var pluginPath = Path.GetFullPath(args.Length > 1 ? args[1] : Path.Combine(AppContext.BaseDirectory, "Alrato.DiG.CAD.Main.dll"));
try
{
    var assembly = Assembly.LoadFrom(pluginPath);
    Type[] types;
    try { types = assembly.GetTypes(); }
    catch (ReflectionTypeLoadException e) { types = e.Types.OfType<Type>().ToArray(); } // e.g. windows, when WPF is absent
    // As AutoCAD does for an assembly without CommandClass attributes: public methods of public types.
    foreach (var method in types.Where(t => t.IsVisible).SelectMany(t => t.GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static | BindingFlags.DeclaredOnly)))
        if (method.GetCustomAttribute<CommandMethodAttribute>() is { } command)
            commands[command.GlobalName] = method;
    var appType = types.FirstOrDefault(t => typeof(IExtensionApplication).IsAssignableFrom(t) && !t.IsAbstract);
    if (appType != null)
    {
        app = (IExtensionApplication)Activator.CreateInstance(appType, true)!;
        lock (Application.CommandLock) app.Initialize();
    }
}
catch (System.Exception e)
{
    Console.WriteLine($"Cannot load assembly. Error details: {Unwrap(e)}");
}

while (true)
{
    Console.Write("\nCommand: ");
    var line = Console.ReadLine();
    if (line == null) break;
    RunAll(line);
    while (Application.CommandQueue.TryDequeue(out var queued)) RunAll(queued);
}
Console.WriteLine();

foreach (var document in Application.DocumentManager.Cast<Autodesk.AutoCAD.ApplicationServices.Document>().ToList()) document.CloseAndDiscard();
try { app?.Terminate(); }
catch (System.Exception e) { Console.WriteLine($"Exception in Terminate: {Unwrap(e)}"); }
return 0;

// Space or Enter ends a command name, as on AutoCAD's command line; "_" and "." prefixes are dropped.
void RunAll(string text)
{
    foreach (var name in text.Split((char[]?)null, StringSplitOptions.RemoveEmptyEntries).Select(n => n.TrimStart('_', '.')))
        Run(name);
}

void Run(string name)
{
    if (!commands.TryGetValue(name, out var method))
    {
        Console.WriteLine($"Unknown command \"{name.ToUpperInvariant()}\".");
        return;
    }
    try
    {
        lock (Application.CommandLock)
            method.Invoke(method.IsStatic ? null : Activator.CreateInstance(method.DeclaringType!, true), null);
    }
    catch (System.Exception e)
    {
        Console.WriteLine($"Unhandled exception in command {name}: {Unwrap(e)}");
    }
}

static System.Exception Unwrap(System.Exception e) => e is TargetInvocationException { InnerException: { } inner } ? Unwrap(inner) : e;
