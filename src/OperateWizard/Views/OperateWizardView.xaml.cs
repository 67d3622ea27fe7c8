/*
 * The wizard's content: selectors, grouped command buttons and bigger/smaller buttons. A button's
 * click sends its command to the active drawing's command line.
 */
using System.Windows;
using System.Windows.Controls;
using Alrato.DiG.CAD.Main.OperateWizard.Models;
using Alrato.DiG.CAD.Main.OperateWizard.ViewModel;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace Alrato.DiG.CAD.Main.OperateWizard.Views
{
    public partial class OperateWizardView : UserControl
    {
        public OperateWizardView()
        {
            InitializeComponent();
            DataContext = new OperateWizardViewModel();
        }

        private void CmdButton_Click(object sender, RoutedEventArgs e)
        {
            // The trailing space ends the command text as Enter would.
            if (sender is FrameworkElement { DataContext: ButtonModel button })
                Application.DocumentManager.MdiActiveDocument?.SendStringToExecute(button.Cmd + " ", true, false, true);
        }
    }
}
