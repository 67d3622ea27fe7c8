/*
 * Chooses the editor template for a region parameter by its value type: string, number or options,
 * each taken from a settable property.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Alrato.DiG.CAD.Main.Models.Parameters;

namespace Alrato.DiG.CAD.Main.Views;

public class RegionParameterTypeTemplateSelector : DataTemplateSelector {
    public override DataTemplate SelectTemplate(object item, DependencyObject container) {
        // Items that are not parameter models get no template.
        if (item is not RegionParameterModel model)
            return null;
        // Any other value type throws NotSupportedException naming the value, and a template
        // property left unset yields null.
        return model.ValueType switch {
            RegionParameterVelueType.String => StringDataTemplate,
            RegionParameterVelueType.Number => NumberDataTemplate,
            RegionParameterVelueType.Options => OptionsDataTemplate,
            _ => throw new NotSupportedException(model.ValueType.ToString())
        };
    }

    public DataTemplate NumberDataTemplate { get; set; }
    public DataTemplate StringDataTemplate { get; set; }
    public DataTemplate OptionsDataTemplate { get; set; }
}
