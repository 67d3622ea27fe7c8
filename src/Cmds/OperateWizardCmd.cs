/*
 * Registers the DiGOperateWizard command, which toggles the wizard palette: the
 * OperateWizardProvider is taken from the app's service container, then closed if visible and
 * shown otherwise.
 */
using JetBrains.Annotations;
using Serilog;
using System;
using Autodesk.AutoCAD.Runtime;
using Microsoft.Extensions.DependencyInjection;
using Exception = System.Exception;
using Alrato.DiG.CAD.Main.Attributes;
using Alrato.DiG.CAD.Main.Cmds.Base;
using Alrato.DiG.CAD.Main.OperateWizard;

namespace Alrato.DiG.CAD.Main.Cmds;

/// <summary>
/// 参数化指令
/// </summary>
[UsedImplicitly]
public class OperateWizardCmd : IFsCommand
{
    public string CommandName => CmdName;

    private const string CmdName = "DiGOperateWizard";

    /// <summary>
    /// 参数化指令
    /// </summary>
    /// <exception cref="Exception"></exception>
    [CommandMethod("DiGGroup", CmdName, CommandFlags.Session)]
    public void Run()
    {
        CreateOperateWizardPalette();
    }


    public static void CreateOperateWizardPalette()
    {
        // Any failure is only logged and never reaches the user. This includes an unregistered
        // provider, since GetRequiredService throws, and errors while showing or closing.
        try
        {
            var provider = TheMainApp.ServiceProvider.GetRequiredService<OperateWizardProvider>();
            if (provider.IsVisible) provider.Close();
            else provider.Show();
        }
        catch (Exception e)
        {
            Log.Error("CreateOperateWizardPalette发生异常: {@Exception}", e);
        }
    }
}
