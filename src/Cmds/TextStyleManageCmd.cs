/*
 * Registers the text style manager command and lists it in the wizard under 基础信息; it opens the
 * manager window modelessly in the active document's context.
 */
using JetBrains.Annotations;
using Serilog;
using System;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;
using Exception = System.Exception;
using Alrato.DiG.CAD.Main.Attributes;
using Alrato.DiG.CAD.Main.Cmds.Base;
using Alrato.DiG.CAD.Main.TextStyleManage.Views;

namespace Alrato.DiG.CAD.Main.Cmds;

[UsedImplicitly]
[WizardCommand("样式管理", "TextStyleManage.png", "基础信息")]
public class TextStyleManageCmd : FsCommand
{
    private const string CmdName = "DiGTextStyleManage";
    public override string CommandName => CmdName;

    [CommandMethod("DiGGroup", CmdName, CommandFlags.Modal)]
    public override void Run()
    {
        // Any failure building or showing the window is caught and logged.
        try
        {
            TextStyleManageView manageView = new TextStyleManageView();
            manageView.Show();
        }
        catch (Exception e)
        {
            Log.Error("TextStyleManageCmd窗体打开异常: {@Exception}", e);
        }
    }
}
