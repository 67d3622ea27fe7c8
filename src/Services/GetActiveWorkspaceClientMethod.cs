/*
 * Request named "GetActiveWorkspace" with no arguments; DesktopActionServiceClient waits for its
 * string reply holding workspace JSON.
 */
using H.IpcGenerators;

namespace Alrato.DiG.CAD.Main.Services
{
    /// <summary>
    /// 获取当前活动工作区
    /// </summary>
    public class GetActiveWorkspaceClientMethod : RunMethodRequest
    {
        public GetActiveWorkspaceClientMethod()
        {
            Name = "GetActiveWorkspace";
        }

    }
}
