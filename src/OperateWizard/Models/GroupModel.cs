/*
 * A named group of command buttons with an expand state, built per control pair by the wizard view
 * model.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using System.Collections.ObjectModel;

namespace Alrato.DiG.CAD.Main.OperateWizard.Models
{
    public partial class GroupModel : ObservableObject
    {
        public ObservableCollection<ButtonModel> Buttons { get; set; } = new ObservableCollection<ButtonModel>();

        [ObservableProperty]
        public bool _isExpanded = false;

        public GroupModel(string groupName)
        {
            Header = groupName;
        }

        /// <summary>
        /// The copy shares the same Buttons collection instance, so adding or removing a button
        /// through either group affects both.
        /// </summary>
        public GroupModel(GroupModel group)
        {
            Header = group.Header;
            IsExpanded = group.IsExpanded;
            Buttons = group.Buttons;
        }

        public string Header { get; set; }
    }
}
