/*
 * The wizard's two selectors; the description is the name shown for each.
 */
using System.ComponentModel;

namespace Alrato.DiG.CAD.Main.OperateWizard.Models
{
    public enum ControlItemEnum
    {
        [Description("一级分类")]
        FirstControl,

        [Description("二级分类")]
        SecondControl,
    }
}
