/*
 * Shape of an incoming "Open" call; CadActionService deserializes it from the pipe JSON and passes
 * its CadOpenFileMessage to Open.
 */
using Alrato.DiG.Core.Messages;
using H.IpcGenerators;

namespace Alrato.DiG.CAD.Main.Services;

public class OpenServerMethod : RunMethodRequest
{
    public OpenServerMethod(CadOpenFileMessage cadOpenFileMessage)
    {
        Name = "Open";

        CadOpenFileMessage = cadOpenFileMessage ?? throw new ArgumentNullException(nameof(cadOpenFileMessage));
    }

    public CadOpenFileMessage CadOpenFileMessage { get; set; }
}
