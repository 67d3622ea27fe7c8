/*
 * Request named "CadStarted" that CadPipeCommunicator sends on every pipe connection, with the
 * local time and host process id.
 */
using Alrato.DiG.Core.Messages;
using H.IpcGenerators;

namespace Alrato.DiG.CAD.Main.Services;

public class CadStartedClientMethod : RunMethodRequest
{
    public CadStartedClientMethod(CadStartedMessage message)
    {
        Name = "CadStarted";

        Message = message ?? throw new ArgumentNullException(nameof(message));
    }

    public CadStartedMessage Message { get; set; }
}
