/*
 * Request named "CadExit" sent to the desktop application, carrying a CadExitMessage; a null
 * message throws ArgumentNullException.
 */
using Alrato.DiG.Core.Messages;
using H.IpcGenerators;

namespace Alrato.DiG.CAD.Main.Services;

public class CadExitClientMethod : RunMethodRequest
{
    public CadExitClientMethod(CadExitMessage message)
    {
        Name = "CadExit";

        Message = message ?? throw new ArgumentNullException(nameof(message));
    }

    public CadExitMessage Message { get; set; }
}
