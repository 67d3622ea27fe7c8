/*
 * Opens the region configuration window after checking two things: the call must be on the main
 * thread, and the active drawing must lie in the desktop client's workspace. The window gets its
 * view model from the service container and goes through AcadSubWindowUtils.OwnByAcad before it is
 * shown.
 */
using System;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.Runtime;
using Microsoft.Extensions.DependencyInjection;
using Serilog;
using Exception = System.Exception;
using Alrato.DiG.CAD.Main.Cmds.Base;

namespace Alrato.DiG.CAD.Main.Cmds;

/// <summary>
/// 获取项目配置信息
/// </summary>
public class ProjectConfigsCommand : FsCommand
{
    private const string GlobalName = "DiGProjectConfigs";
    public override string CommandName => GlobalName;

    [CommandMethod("DiGGroup", GlobalName, CommandFlags.Session)]
    public override void Run()
    {
        var logger = Services.GetRequiredService<ILogger>();
        try
        {
            ThrowIfNotMainThread();
            // PreCheck has already shown its own error dialog on failure, so the command just
            // stops.
            if (!PreCheck()) return;
            Views.RegionConfigsWindow f = new(TheMainApp.ServiceProvider.GetRequiredService<ViewModels.RegionConfigsWindowViewModel>());
            Utils.AcadSubWindowUtils.OwnByAcad(f).Show();
        }
        catch (Exception e)
        {
            // Failures from the checks or from building the window are logged and shown in a
            // dialog; when the caught exception wraps another, the wrapped one is reported.
            ProcessCommandExeception(e.InnerException ?? e, logger, true);
        }
    }
}
