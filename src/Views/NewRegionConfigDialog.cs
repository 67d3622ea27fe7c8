/*
 * Builds a default configuration name from the selected system, rebuilding it whenever the
 * selection changes, and gates the OK command on a non-blank system and name. The window checks
 * the system list with Verify, applies the theme and binds the view model. OK closes with a true
 * result only when the name is not already in the existing names.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Alrato.DiG.CAD.Main.Utils;
using Alrato.DiG.Infrastructure;
using Syncfusion.Windows.Shared;

namespace Alrato.DiG.CAD.Main.Views;

public sealed partial class NewRegionConfigDialogViewModel : ObservableObject {
    private readonly IReadOnlyList<string> _existsConfigNames;
    [ObservableProperty]
    [NotifyCanExecuteChangedFor(nameof(OkCommand))]
    private string _name;
    [ObservableProperty]
    [NotifyCanExecuteChangedFor(nameof(OkCommand))]
    private string _selectedSystem;

    public IReadOnlyList<string> SystemNames { get; set; }
    public NewRegionConfigDialogViewModel(IReadOnlyList<string> systemNames, IReadOnlyList<string> existsConfigNames) {
        _existsConfigNames = existsConfigNames;
        SystemNames = systemNames;
        // First throws on an empty list; the backing field is assigned directly, so
        // OnSelectedSystemChanged does not run here and the name is computed explicitly on the
        // next line.
        _selectedSystem = systemNames.First();
        _name=SolveNewName();
    }

    /// <summary>
    /// Tries the trimmed system name first, then appends 1, 2 and so on until the name is free:
    /// with system "Pipe" and existing {"Pipe","Pipe1"}, it returns "Pipe2".
    /// </summary>
    private string SolveNewName() {
        int i = 1;
        var solveNewName = SelectedSystem.TrimEndDigit();
        while (_existsConfigNames.Contains(solveNewName)) {
            solveNewName = SelectedSystem.TrimEndDigit() + (i++);
        }

        return solveNewName;
    }

    partial void OnSelectedSystemChanged(string oldValue, string newValue) {
        Name = SolveNewName();
    }

    [RelayCommand(CanExecute = nameof(CanOk))]
    private void Ok(Window window) {
        // CanOk only checks for blank values, so a taken name the user typed is caught here and
        // the dialog stays open.
        if (_existsConfigNames.Contains(Name)) {
            MessageBox.Show(window, "名称" + Name + "已经存在！", "错误！", MessageBoxButton.OK, MessageBoxImage.Hand);
            return;
        }

        window.DialogResult = true;
        window.Close();
    }

    private bool CanOk() {
        return !string.IsNullOrWhiteSpace(SelectedSystem) && !string.IsNullOrWhiteSpace(Name);
    }

    [RelayCommand]
    private void Cancel(Window window) {
        window.DialogResult = false;
    }
}

public partial class NewRegionConfigDialog : ChromelessWindow {
    public NewRegionConfigDialog(IReadOnlyList<string> systemNames, IReadOnlyList<string> existsConfigNames) {
        Verify.NotNullOrEmpty(systemNames, nameof(systemNames));
        this.SetTheme();
        InitializeComponent();
        DataContext = Vm = new NewRegionConfigDialogViewModel(systemNames, existsConfigNames);
    }

    public NewRegionConfigDialogViewModel Vm { get; }
}
