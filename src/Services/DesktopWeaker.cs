/*
 * Gets the desktop application's active workspace for the add-in, starting that application when
 * it is not connected. TryWeakGetWorkSpace first asks over the existing pipe. If that yields
 * nothing, it asks the user's consent when showMessage is true and reads the install path from the
 * registry. It then starts the program, waits until CadPipeCommunicator reports a connection, and
 * asks again. GetWorkspace also stores each deserialized result in the Workspace property.
 */
using Alrato.DiG.Core;
using Alrato.DiG.Infrastructure.Utils;
using Microsoft.Win32;
using System;
using System.Diagnostics;
using System.IO;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Interop;
using Workspace = Alrato.DiG.Core.DiGSettings.Workspace;

namespace Alrato.DiG.CAD.Main.Services
{
    public class DesktopWeaker
    {
        private readonly CadPipeCommunicator _cadPipeCommunicator;
        private readonly DesktopActionServiceClient _desktopActionServiceClient;

        public DesktopWeaker(CadPipeCommunicator cadPipeCommunicator,
            DesktopActionServiceClient desktopActionServiceClient)
        {
            _cadPipeCommunicator = cadPipeCommunicator;
            _desktopActionServiceClient = desktopActionServiceClient;
        }

        public Workspace? Workspace { get; private set; }

        /// <summary>
        /// 静默方式获取工作区username,通常由CAD发起此方法，
        /// 如果获取不到，则拉起客户端软件以便获取相关信息
        /// </summary>
        /// <param name="showMessage">在此次获取过程中，是否显示相关提示</param>
        public async Task<(bool success, Workspace? workSpace)> TryWeakGetWorkSpace(bool showMessage,
            Window? parent = null,
            TimeSpan? timeout = null,
            CancellationToken cancellationToken = default)
        {
            // With no timeout given, the wait for the started program to connect is 10 seconds.
            timeout ??= TimeSpan.FromSeconds(10);

            var workSpace = await GetWorkspace().ConfigureAwait(false);
            if (workSpace != null)
            {
                return (true, workSpace);
            }

            if (showMessage)
            {
                var taskDialog = new Autodesk.Windows.TaskDialog
                {
                    WindowTitle = "打开客户端",
                    MainInstruction = "当前客户端未启动，无法获取登录信息和其他信息，您需要允许启动DiG客户端？",
                    MainIcon = Autodesk.Windows.TaskDialogIcon.Shield
                };
                taskDialog.Buttons.Add(new Autodesk.Windows.TaskDialogButton(0, "启动"));
                taskDialog.Buttons.Add(new Autodesk.Windows.TaskDialogButton(1, "取消"));
                // The dialog is owned by parent when given, otherwise by the application's main
                // window.
                int dialogResult = parent != null
                    ? taskDialog.Show(new WindowInteropHelper(parent).Handle)
                    : taskDialog.Show(Autodesk.AutoCAD.ApplicationServices.Core.Application.MainWindow.Handle);
                // Only button 0, "启动", continues; any other result returns (false, null) without
                // starting anything.
                if (dialogResult != 0)
                {
                    return (false, null);
                }
            }

            // When showMessage is false the program is started without asking the user.
            string location = FindDesktopInstallPath();
            // A missing registry entry or missing file throws instead of returning (false, null).
            if (string.IsNullOrEmpty(location) || !File.Exists(location))
            {
                throw new FileNotFoundException("未在本地发现安装的客户端！");
            }
            
            Process.Start(location);

            // Waits for DesktopClientConnected to become true, checking every 100 ms within
            // timeout and honoring cancellationToken.
            await PollyUtils.Poll(() => (this._cadPipeCommunicator.DesktopClientConnected,0), "当前cad无法连接到已经打开的客户端！", TimeSpan.FromMilliseconds(100),
                timeout, null, cancellationToken);

            workSpace = await GetWorkspace().ConfigureAwait(false);

            // The result rests only on this second request: a null workspace gives (false, null)
            // even though the connection was made.
            return (workSpace != null, workSpace);
        }

        public static string? FindDesktopInstallPath()
        {
            string? desktopLocation = null;
            // Reads the default value of the open command under this protocol key in HKLM.
            using RegistryKey? key = Registry.LocalMachine.OpenSubKey(
                @"SOFTWARE\Classes\ocpclient\shell\open\command");
            var command = key?.GetValue("")?.ToString();
            if (!string.IsNullOrWhiteSpace(command))
            {
                // Everything before "openurl " is taken as the executable path and stripped of
                // spaces and quotes. For example, "\"C:\\App\\client.exe\" openurl %1" gives
                // C:\App\client.exe.
                int index = command.IndexOf("openurl ");
                desktopLocation = command.Substring(0, index).Trim().Trim('"');
            }

            return desktopLocation;
        }

        /// <summary>
        /// 获取客户端上一次订户领域的工作空间（账号）
        /// </summary>
        public async Task<Workspace?> GetWorkspace()
        {
            // Without a connection it returns null at once instead of sending a request that no
            // one would answer.
            if (!_cadPipeCommunicator.DesktopClientConnected)
            {
                return null;
            }

            // 请求桌面端
            var workSpace = await _desktopActionServiceClient.GetActiveWorkspace().ConfigureAwait(false);
            if (string.IsNullOrEmpty(workSpace))
            {
                return null;
            }

            // 尝试从桌面端获取工作区信息
            return Workspace = JsonSerializer.Deserialize<Workspace?>(workSpace);
        }
    }
}
