/*
 * Observable twin of LayerInfo for the layer window's grid: one row of the layer sheet.
 */
using CommunityToolkit.Mvvm.ComponentModel;

namespace Alrato.DiG.CAD.Main.LayerManage.Models
{
    public partial class LayerInfoModel : ObservableObject
    {
        /// <summary>
        /// The toolkit's generator turns each field into a public property without the underscore
        /// and capitalized, such as GroupName, which raises PropertyChanged when set. The strings
        /// start empty rather than null.
        /// </summary>
        [ObservableProperty] private string _groupName = string.Empty;
        [ObservableProperty] private string _layerTag = string.Empty;
        [ObservableProperty] private string _layerName = string.Empty;
        [ObservableProperty] private string _layerLabel = string.Empty;
        [ObservableProperty] private string _layerColor = string.Empty;
        [ObservableProperty] private string _lineType = string.Empty;
        [ObservableProperty] private string _layerExplain = string.Empty;
        /// <summary>
        /// Line width is kept as text, unlike Transparence, which is an int and starts at 0.
        /// </summary>
        [ObservableProperty] private string _lineWidth = string.Empty;
        [ObservableProperty] private bool _isPrint;
        [ObservableProperty] private int _transparence;
    }
}
