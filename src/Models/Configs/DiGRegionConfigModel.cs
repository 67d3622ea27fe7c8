/*
 * Wraps a DiGRegionConfig for editing. The constructor copies its name and system name and builds
 * one RegionParameterModel per data item, shown through a view grouped by GroupName.
 * NotifyIsChanged recomputes IsChanged from the parameters and the name and updates Action. Save
 * writes the edits back and stamps the modification time.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows.Data;
using CommunityToolkit.Mvvm.ComponentModel;
using Alrato.DiG.CAD.Main.Models.Parameters;
using Alrato.DiG.CAD.Main.ViewModels;
using Alrato.DiG.Core.DiGConfigs;

namespace Alrato.DiG.CAD.Main.Models.Configs;

/// <summary>
/// DiGRegionConfigModel是DiGRegionConfig的封装可视模态类。
/// </summary>
public partial class DiGRegionConfigModel : ObservableObject
{
    [ObservableProperty]
    private bool _isChanged;

    [ObservableProperty]
    private bool _isActive;

    [ObservableProperty]
    private string _name;

    [ObservableProperty]
    private string _systemName;

    [ObservableProperty]
    private DiGRegionAction _action;

    [ObservableProperty]
    private ObservableCollection<RegionParameterModel> _regionParameters;

    [ObservableProperty]
    private ICollectionView _regionParametersView;

    public DiGRegionConfigModel(DiGRegionConfig diGRegionConfig, RegionConfigsWindowViewModel parent)
    {
        DiGRegionConfig = diGRegionConfig;
        Parent = parent;
        // The backing fields are set directly, so no change notifications fire while constructing.
        _systemName = diGRegionConfig.SystemName;
        _name = diGRegionConfig.CadConfigurationData.Name;
        // Each parameter model gets this config as its owner.
        _regionParameters = new ObservableCollection<RegionParameterModel>(diGRegionConfig.Data.Select(s =>
            new RegionParameterModel(s, this)
        ));
        RegionParametersView = CollectionViewSource.GetDefaultView(_regionParameters);
        // "GroupName" is a property name on RegionParameterModel.
        RegionParametersView.GroupDescriptions.Add(new PropertyGroupDescription("GroupName"));
    }

    [SuppressMessage("ReSharper", "InconsistentNaming")]
    public DiGRegionConfig DiGRegionConfig { get; }
    public RegionConfigsWindowViewModel Parent { get; }

    internal void Save()
    {
        // The timestamp is set on every save, even when nothing changed.
        DiGRegionConfig.ModifiedTime = DateTime.Now;
        foreach (var param in RegionParameters)
        {
            param.Save();
        }

        DiGRegionConfig.CadConfigurationData.Name = Name;
    }

    public bool NotifyIsChanged()
    {
        IsChanged = RegionParameters.Any(p => p.IsChanged);
        if (!IsChanged)
        {
            // The name is compared only when no parameter has changed.
            IsChanged = Name != DiGRegionConfig.CadConfigurationData.Name;
        }

        // Each call moves None to Modify, even when IsChanged ends up false.
        if (Action == DiGRegionAction.None)
        {
            Action = DiGRegionAction.Modify;
        }

        // An added config always reports a change, e.g. a new config whose values match the stored
        // ones still returns true.
        if (Action == DiGRegionAction.Add)
        {
            IsChanged = true;
        }

        return IsChanged;
    }
}
