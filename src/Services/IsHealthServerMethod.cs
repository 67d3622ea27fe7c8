/*
 * Shape of an incoming "IsHealth" call, which carries no arguments.
 */
using H.IpcGenerators;

namespace Alrato.DiG.CAD.Main.Services;

public class IsHealthServerMethod : RunMethodRequest
{
    public IsHealthServerMethod()
    {
        Name = "IsHealth";
    }
}
