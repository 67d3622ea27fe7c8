/*
 * Window for managing text styles. It binds a new view model, takes the current process's main
 * window as owner when one exists, and closes on Escape. Text boxes in the grid are read-only with
 * a transparent background until double-clicked, when they turn white and editable; they revert on
 * losing focus. Numeric boxes rewrite their text from their parsed Value on losing focus. The
 * extract button lists the drawing's existing text styles in its context menu on left click, while
 * its right-button events are swallowed.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Alrato.DiG.CAD.Main.TextStyleManage.Models;
using Alrato.DiG.CAD.Main.TextStyleManage.ViewModels;
using Alrato.DiG.CAD.Public.TextStyleManage.Utils;
using Syncfusion.UI.Xaml.Grid;
using Syncfusion.Windows.Shared;
using System;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;

namespace Alrato.DiG.CAD.Main.TextStyleManage.Views;

public partial class TextStyleManageView : ChromelessWindow {
    private ContextMenu _contextMenu;

    public TextStyleManageView() {
        InitializeComponent();
        DataContext = new TextStyleManageViewModel();
        KeyDown += CloseOnEscape_KeyDown;
        // A zero handle means the process has no main window, and the view is then shown without
        // an owner.
        nint handle = Process.GetCurrentProcess().MainWindowHandle;
        if (handle != IntPtr.Zero) {
            WindowInteropHelper helper = new WindowInteropHelper(this);
            helper.Owner = handle;
        }
    }

    private void CloseOnEscape_KeyDown(object sender, KeyEventArgs e) {
        if (e.Key == Key.Escape) {
            Close();
        }
    }

    private void TextBoxInGridEdit_MouseDoubleClick(object sender, MouseButtonEventArgs e) {
        if (sender is TextBox textBox) {
            textBox.IsReadOnly = false;
            textBox.Background = Brushes.White;
            textBox.Focus();
        }
    }

    private void TextBoxInGridEdit_LostFocus(object sender, RoutedEventArgs e) {
        if (sender is TextBox textBox) {
            textBox.IsReadOnly = true;
            textBox.Background = Brushes.Transparent;
        }
    }

    private void DoubleTextBoxInGridEdit_LostFocus(object sender, RoutedEventArgs e) {
        if (sender is DoubleTextBox doubleTextBox) {
            // Re-renders the text from the parsed Value, so the shown text matches the stored
            // number after editing. The grid variant also undoes the white background set on
            // focus.
            doubleTextBox.Text = doubleTextBox.Value.ToString();
            doubleTextBox.Background = Brushes.Transparent;
        }
    }

    private void DoubleTextBox_LostFocus(object sender, RoutedEventArgs e) {
        if (sender is DoubleTextBox doubleTextBox) {
            doubleTextBox.Text = doubleTextBox.Value.ToString();
        }
    }

    private void DoubleTextBoxInGrid_GotFocus(object sender, RoutedEventArgs e) {
        if (sender is DoubleTextBox doubleTextBox) {
            doubleTextBox.Background = Brushes.White;
        }
    }

    private void ButtonTiQu_Click(object sender, RoutedEventArgs e) {
        Button button = (Button)sender;
        var dic = TextStyleManager.GetExistStyles();
        // With no existing styles, the menu is not opened.
        if (dic.Count==0)
        {
            return;
        }        
        // Each menu item pairs a style name with the ObjectId stored under that name.
        var menuItemList = dic.Keys.Select(key => new TextStyleMenuItem()
        {
            TextStyleName = key,
            ObjectId = dic[key]
        }).ToList();
        // Relies on the button having a ContextMenu; placing it on the button anchors the popup
        // there.
        button.ContextMenu.ItemsSource = menuItemList;
        button.ContextMenu.PlacementTarget = button;
        button.ContextMenu.IsOpen = true;
    }

    //解决右键弹出菜单
    private void ButtonTiQu_MouseRightButtonUp(object sender, MouseButtonEventArgs e) {
        // Marking both right-button events handled keeps the menu from opening by right click, so
        // it opens only through the left-click handler with freshly loaded items.
        e.Handled = true;
    }


    private void ButtonTiQu_MouseRightButtonDown(object sender, MouseButtonEventArgs e) {
        e.Handled = true;
    }
}
