/*
 * The two pipe contracts between the CAD plug-in and the DiG desktop client: what the plug-in serves
 * (ICadActionService, pipe "Alrato.DiGICadActionService") and what the desktop serves
 * (IDesktopActionService, pipe "Alrato.DiG.IDesktopActionService"). Calls travel as JSON requests.
 */
using System.Threading.Tasks;
using Alrato.DiG.Core.Messages;

namespace Alrato.DiG.Core;

public interface ICadActionService
{
    /// <summary>Answers the CAD process id.</summary>
    Task<int> IsHealth();

    /// <summary>Opens a drawing the desktop asks for.</summary>
    Task Open(CadOpenFileMessage cadOpenFileMessage);
}

public interface IDesktopActionService
{
    Task Login(LoginMessage message);
    Task StartDesign(StartDesignMessage message);
    Task CadStarted(CadStartedMessage message);
    Task CadExit(CadExitMessage message);
    Task FileClosedInCad(CadFileClosedMessage cadFileColoedMessage);

    /// <summary>The desktop's active workspace as JSON (see DiGSettings.Workspace).</summary>
    Task<string?> GetActiveWorkspace();
}
