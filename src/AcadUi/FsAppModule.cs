/*
 * Base of the plug-in's entry class: Initialize and Terminate, which the host's load and unload
 * reach, run the module's own DiGInitialize and DiGTerminate.
 */
namespace Alrato.DiG.CAD.Main.AcadUi;

public abstract class FsAppModule
{
    public void Initialize() => DiGInitialize();

    public void Terminate() => DiGTerminate();

    protected abstract void DiGInitialize();

    protected abstract void DiGTerminate();
}
