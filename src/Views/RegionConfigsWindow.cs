/*
 * Hosts the region configuration editor and, on closing, asks the view model to confirm unless it
 * already records a user cancel.
 */
using System.ComponentModel;
using Alrato.DiG.CAD.Main.Utils;
using Alrato.DiG.CAD.Main.ViewModels;
using Syncfusion.Windows.Shared;

namespace Alrato.DiG.CAD.Main.Views;

public partial class RegionConfigsWindow : ChromelessWindow {
    public RegionConfigsWindow(RegionConfigsWindowViewModel viewModel) {
        this.SetTheme();
        InitializeComponent();
        DataContext = Vm = viewModel;
        Loaded += (_, _) => Vm.LoadedCommand.Execute(this);
        Closing += ClosingHandler;
    }

    private void ClosingHandler(object sender, CancelEventArgs e) {
        // The handler is removed first, so the confirmation is asked at most once per close; a
        // close it cancels attaches it again below.
        Closing -= ClosingHandler;
        if (Vm.UserCancel) {
            return;
        }

        if (!Vm.PromptUserCancel(this)) {
            e.Cancel = true;
            Closing += ClosingHandler;
        }
    }

    public RegionConfigsWindowViewModel Vm { get; }
}
