// Stands in for AutoCAD's .NET API (the host program, which can't be had here): plug-in entry and commands.
#nullable disable
using System;

namespace Autodesk.AutoCAD.Runtime;

/// <summary>The plug-in's entry point: the host calls Initialize after loading and Terminate on exit.</summary>
public interface IExtensionApplication
{
    void Initialize();
    void Terminate();
}

[Flags]
public enum CommandFlags
{
    Modal = 0,
    Session = 0x200000,
}

/// <summary>Marks a method the host runs when its global name is typed.</summary>
[AttributeUsage(AttributeTargets.Method)]
public sealed class CommandMethodAttribute(string groupName, string globalName, CommandFlags flags) : Attribute
{
    public string GroupName { get; } = groupName;
    public string GlobalName { get; } = globalName;
    public CommandFlags Flags { get; } = flags;
}

/// <summary>The error the host raises; its message names the failing status.</summary>
public class Exception(string message) : System.Exception(message);
