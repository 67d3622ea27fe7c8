/*
 * A layer manager window that binds to a new LayerManagerViewModel, closes when Escape is pressed,
 * and is made a child of the host process's main window. Double-clicking the text box named
 * LineWeight opens a line-weight dialog and writes the chosen weight's short name back into that
 * box. Clicking a wrap panel opens an ACI color dialog seeded from the panel's ColorSelectBox and
 * writes the picked index back into it.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Controls;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.Windows;
using Alrato.DiG.CAD.Main.LayerManage.ViewModels;
using Alrato.DiG.CAD.Public.LayerManage.Utils;

namespace Alrato.DiG.CAD.Main.LayerManage.Views;

public partial class LayerManagerView : Syncfusion.Windows.Shared.ChromelessWindow
{
    public LayerManagerView()
    {
        InitializeComponent();
        DataContext = new LayerManagerViewModel();
        KeyDown += CloseOnEscape_KeyDown;
        // 获取当前激活文档的CAD主窗体
        IntPtr hWnd = Process.GetCurrentProcess().MainWindowHandle;
        // MainWindowHandle is zero when the process has no main window, and then the window is
        // left without an owner.
        if (hWnd != IntPtr.Zero)
        {
            var helper = new WindowInteropHelper(this); //变为CAD子窗体
            // With the CAD window as owner, this window stays above it and minimizes with it.
            helper.Owner = hWnd;
        }
    }

    private void TextBox_MouseDoubleClick(object sender, MouseButtonEventArgs e)
    {
        if (sender is not TextBox textBox)
        {
            return;
        }
        // Any other text box ignores the double-click.
        if (textBox.Name == "LineWeight")
        {
            LineWeightDialog dialog = new LineWeightDialog();
            System.Windows.Forms.DialogResult res = dialog.ShowDialog();
            if (res == System.Windows.Forms.DialogResult.OK)
            {
                // The enum member's name is converted to its shorter display name before it is
                // shown.
                var lineWeight = dialog.LineWeight.ToString();
                textBox.Text = LineWeightEnumConvert.GetSimNameFromEnumName(lineWeight);
            }
        }
    }
    private void WrapPanel_MouseDown(object sender, MouseButtonEventArgs e)
    {
        WrapPanel wp = sender as WrapPanel;
        TextBox colorSelectBox = wp.FindName("ColorSelectBox") as TextBox;
        ColorDialog dialog = new ColorDialog();
        dialog.SetDialogTabs(ColorDialog.ColorTabs.ACITab);
        dialog.IncludeByBlockByLayer = false;
        // The box's text must parse as a short color index, which becomes the dialog's starting
        // selection.
        dialog.Color = Autodesk.AutoCAD.Colors.Color.FromColorIndex(ColorMethod.ByAci, Int16.Parse(colorSelectBox.Text));
        System.Windows.Forms.DialogResult res = dialog.ShowDialog();
        if (res == System.Windows.Forms.DialogResult.OK)
        {
            colorSelectBox.Text = dialog.Color.ColorIndex.ToString();
        }
    }

    private void CloseOnEscape_KeyDown(object sender, KeyEventArgs e)
    {
        if(e.Key == Key.Escape)
        {
            this.Close();
        }
    }
}
