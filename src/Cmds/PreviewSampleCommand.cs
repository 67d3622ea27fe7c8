/*
 * Registers a command, named after the class itself, that opens the preview sample window
 * modelessly in the active document's context.
 */
using Autodesk.AutoCAD.Runtime;
using Alrato.DiG.CAD.Main.Cmds.Base;
using Alrato.DiG.CAD.Main.Views;

namespace Alrato.DiG.CAD.Main.Cmds;

public class PreviewSampleCommand : FsCommand
{
    /// <summary>
    /// nameof keeps this name and the CommandMethod name identical.
    /// </summary>
    public override string CommandName => nameof(PreviewSampleCommand);


    /// <summary>
    /// 查看预览示例
    /// </summary>
    [CommandMethod("DiGGroup", nameof(PreviewSampleCommand), CommandFlags.Modal)]
    public override void Run()
    {

        PreviewSample window = new();
        window.Show();
    }
}
