/*
 * Lets the user pick a DWG file through AutoCAD's open-file dialog and exposes the chosen path as
 * an observable property that the window binds to.
 */
using System.Windows;
using Autodesk.AutoCAD.Windows;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Window = System.Windows.Window;

namespace Alrato.DiG.CAD.Main.Views;

public partial class PreviewSampleViewModel : ObservableObject {
    [ObservableProperty]
    private string _dwg;
    [RelayCommand]
    private void Open() {
        OpenFileDialog openFileDialog = new OpenFileDialog("Open DWG File",
            null,
            "dwg",
            "OpenDWGFileDialog",
            OpenFileDialog.OpenFileDialogFlags.NoShowReadOnly);
        // Dwg changes only when the user confirms; cancelling keeps the previous path.
        if (System.Windows.Forms.DialogResult.OK == openFileDialog.ShowDialog()) {
            Dwg= openFileDialog.Filename;
        }
    }
}
public partial class PreviewSample : Window {
    public PreviewSample() {
        InitializeComponent();
        DataContext = new PreviewSampleViewModel();
    }
}
