/*
 * Request named "StartDesign" sent to the desktop application with its StartDesignMessage; a null
 * message throws ArgumentNullException.
 */
using Alrato.DiG.Core.Messages;
using H.IpcGenerators;

namespace Alrato.DiG.CAD.Main.Services;

public class StartDesignClientMethod : RunMethodRequest
{
    public StartDesignClientMethod(StartDesignMessage message)
    {
        Name = "StartDesign";

        Message = message ?? throw new ArgumentNullException(nameof(message));
    }

    public StartDesignMessage Message { get; set; }
}
