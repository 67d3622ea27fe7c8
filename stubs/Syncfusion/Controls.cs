// Stand-in for Syncfusion's WPF controls (paid, not served here): plain WPF controls under Syncfusion's names.
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.syncfusion.com/wpf", "Syncfusion.Windows.Shared")]
[assembly: XmlnsDefinition("http://schemas.syncfusion.com/wpf", "Syncfusion.UI.Xaml.Grid")]
[assembly: XmlnsDefinition("http://schemas.syncfusion.com/wpf", "Syncfusion.SfSkinManager")]
[assembly: XmlnsPrefix("http://schemas.syncfusion.com/wpf", "syncfusion")]

namespace Syncfusion.Windows.Shared
{
    /// <summary>A window; here it keeps the system chrome.</summary>
    public class ChromelessWindow : Window
    {
    }

    /// <summary>A text box whose <see cref="Value"/> is the number its text holds (null when empty).</summary>
    public class DoubleTextBox : TextBox
    {
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(nameof(Value), typeof(double?),
            typeof(DoubleTextBox), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                (d, _) => ((DoubleTextBox)d).ShowValue()));

        public double? Value
        {
            get => (double?)GetValue(ValueProperty);
            set => SetValue(ValueProperty, value);
        }

        private static double? Parse(string text) =>
            double.TryParse(text, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.CurrentCulture, out var v) ? v : null;

        // Text that is no number (while typing, say) leaves Value as it was.
        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            base.OnTextChanged(e);
            if (string.IsNullOrWhiteSpace(Text)) Value = null;
            else if (Parse(Text) is { } v) Value = v;
        }

        private void ShowValue()
        {
            if (Parse(Text) != Value) Text = Value?.ToString(CultureInfo.CurrentCulture) ?? string.Empty;
        }
    }
}

namespace Syncfusion.UI.Xaml.Grid
{
    /// <summary>A WPF DataGrid (rows from ItemsSource, cells from Columns) without the new-row placeholder.</summary>
    public class SfDataGrid : DataGrid
    {
        public SfDataGrid() => CanUserAddRows = false;
    }

    /// <summary>A column whose cells show <c>CellTemplate</c>; MappingName is the bound property it sorts by.</summary>
    public class GridTemplateColumn : DataGridTemplateColumn
    {
        public string? HeaderText
        {
            get => Header as string;
            set => Header = value;
        }

        public string? MappingName
        {
            get => SortMemberPath;
            set => SortMemberPath = value;
        }
    }
}
