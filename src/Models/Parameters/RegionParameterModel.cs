/*
 * Wraps a RegionParameter in an observable model for editing. The constructor copies its fields
 * straight into the backing fields, so no change handlers run while loading. Each later change to
 * Value recomputes IsChanged against the wrapped parameter and tells the parent config model.
 * Editing NumberValue writes the number back as text into Value, which triggers the same path.
 * Save copies Value and Expression back into the wrapped parameter.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using Alrato.DiG.CAD.Main.Models.Configs;
using Alrato.DiG.Core.DiGConfigs;

namespace Alrato.DiG.CAD.Main.Models.Parameters
{

    public sealed partial class RegionParameterModel : ObservableObject
    {
        public RegionParameterModel(RegionParameter regionParameter, DiGRegionConfigModel parent)
        {
            RegionParameter = regionParameter;
            Parent = parent;
            _name = regionParameter.Name;
            _value = regionParameter.Value;
            // A value that does not parse leaves NumberValue null; for example "2.5" gives 2.5 but
            // "abc" gives null.
            if (double.TryParse(regionParameter.Value, out var number)) _numberValue = number;
            _options = regionParameter.Options;
            _expression = regionParameter.Expression;
            _groupName = regionParameter.GroupName;

            // Options take priority over Shoubian; if neither applies, ValueType keeps its enum
            // default.
            if (Options?.Length > 0)
                ValueType = RegionParameterVelueType.Options;
            else if (regionParameter.Shoubian)
                ValueType = RegionParameterVelueType.Number;
        }
        public RegionParameterVelueType ValueType { get; set; }

        public RegionParameter RegionParameter { get; }

        public DiGRegionConfigModel Parent { get; }

        [ObservableProperty]
        string _name;

        [ObservableProperty]
        string _value;

        [ObservableProperty]
        double? _numberValue;

        [ObservableProperty]
        string[] _options;

        [ObservableProperty]
        string _expression;

        [ObservableProperty]
        string _groupName;

        [ObservableProperty]
        bool _isChanged;

        partial void OnValueChanged(string value)
        {
            IsChanged = ValueIsChanged();
            Parent?.NotifyIsChanged();
        }

        partial void OnNumberValueChanged(double? value)
        {
            // A null number becomes an empty string, because a nullable's ToString returns empty
            // when it has no value.
            Value = value.ToString();
        }



        internal void Save()
        {
            RegionParameter.Value = Value;
            RegionParameter.Expression = Expression;
        }

        private bool ValueIsChanged()
        {
            // Compares against the wrapped parameter, which only changes in Save, so reverting an
            // edit to the saved text clears IsChanged.
            return Value != RegionParameter.Value || Expression != RegionParameter.Expression;
        }

    }
}
