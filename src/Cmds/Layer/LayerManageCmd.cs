/*
 * Registers the DiGLayerManage command, which opens the layer manager window; the Session flag
 * runs it in the application context rather than in a single document's.
 */
using JetBrains.Annotations;
using System.Windows;
using Autodesk.AutoCAD.Runtime;
using Alrato.DiG.CAD.Main.Cmds.Base;
using Alrato.DiG.CAD.Main.LayerManage.Views;

namespace Alrato.DiG.CAD.Main.Cmds.Layer;

//图层管理
[UsedImplicitly]
public class LayerManageCmd : IFsCommand
{
    public string CommandName => CmdName;

    private const string CmdName = "DiGLayerManage";

    /// <summary>
    /// 图层管理
    /// </summary>
    /// <exception cref="Exception"></exception>
    [CommandMethod("DiGGroup", CmdName, CommandFlags.Session)]
    public void Run()
    {
        LayerManagerView view = new LayerManagerView();
        // Show is modeless and returns at once, so each run of the command opens another window.
        view.Show();
    }
}
