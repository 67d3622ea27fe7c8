/*
 * Messages carried by the pipe calls between the CAD plug-in and the desktop client.
 */
using System;

namespace Alrato.DiG.Core.Messages;

/// <summary>The plug-in connected to the desktop.</summary>
public class CadStartedMessage
{
    public DateTime DateTime { get; set; }
    public int ProcessId { get; set; }
}

/// <summary>The plug-in is unloading.</summary>
public class CadExitMessage
{
    public DateTime DateTime { get; set; }
    public int ProcessId { get; set; }
}

/// <summary>A drawing was closed in CAD.</summary>
public class CadFileClosedMessage
{
    public int ProcessId { get; set; }
    public string File { get; set; } = string.Empty;
}

/// <summary>The desktop asks CAD to open a file; a null ProcessId means any CAD process.</summary>
public class CadOpenFileMessage
{
    public int? ProcessId { get; set; }
    public string File { get; set; } = string.Empty;
}

/// <summary>Asks the desktop to log in (no fields are sent).</summary>
public class LoginMessage
{
}

/// <summary>Tells the desktop that design has started (no fields are sent).</summary>
public class StartDesignMessage
{
}
