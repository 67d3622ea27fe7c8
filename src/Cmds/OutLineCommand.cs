/*
 * Gives the outline command its global name DiGOutline, which CommandName returns, and lists it in
 * the wizard with a title, icon and group.
 */
using Alrato.DiG.CAD.Main.Attributes;
using Alrato.DiG.CAD.Main.Cmds.Base;

namespace Alrato.DiG.CAD.Main.Cmds;

/// <summary>
/// 绘制轮廓线
/// </summary>
[WizardCommand(Name, "OutlineFromLines.png", "基础信息")]
public sealed partial class OutLineCommand : FsCommand
{
    public const string Name = "定义轮廓线";
    public const string GlobalName = "DiGOutline";
    public override string CommandName => GlobalName;
}
