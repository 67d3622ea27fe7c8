/*
 * Pairs a ControlItemEnum value with a display name taken from the DescriptionAttribute on that
 * enum member, falling back to the member's own name.
 */
using System;
using System.ComponentModel;
using System.Reflection;

namespace Alrato.DiG.CAD.Main.OperateWizard.Models
{
    public class ControlItemModel
    {
        public ControlItemEnum Type { get; set; }
        public string DisplayName
        {
            get
            {
                // Reflection runs on every read; nothing is cached.
                FieldInfo field = Type.GetType().GetField(Type.ToString());
                DescriptionAttribute attribute = (DescriptionAttribute)Attribute.GetCustomAttribute(field, typeof(DescriptionAttribute));
                return attribute == null ? Type.ToString() : attribute.Description;
            }
        }
    }
}
