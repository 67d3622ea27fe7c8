/*
 * Request named "Login" sent to the desktop application, carrying a LoginMessage; a null message
 * throws ArgumentNullException.
 */
using Alrato.DiG.Core.Messages;
using H.IpcGenerators;

namespace Alrato.DiG.CAD.Main.Services;

public class LoginClientMethod : RunMethodRequest
{
    public LoginClientMethod(LoginMessage message)
    {
        Name = "Login";

        Message = message ?? throw new ArgumentNullException(nameof(message));
    }

    public LoginMessage Message { get; set; }
}
