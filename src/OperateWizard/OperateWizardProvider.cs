/*
 * The wizard palette: a palette set holding the wizard view. The service container creates one,
 * and DiGOperateWizard shows or closes it.
 */
using System;
using Alrato.DiG.CAD.Main.OperateWizard.Interface;
using Alrato.DiG.CAD.Main.OperateWizard.Views;

namespace Alrato.DiG.CAD.Main.OperateWizard
{
    public class OperateWizardProvider : WpfPanelBase
    {
        public OperateWizardProvider() : base("DiG操作向导", new Guid("5B7C2E0A-3F4D-4C1B-9E6A-2D8F1A7C4B93"))
        {
            AddWPFPanel("命令", new OperateWizardView());
        }
    }
}
