/*
 * Attributes describing commands for display. TitleAttribute holds a name, a description and a
 * sort order. WizardCommandAttribute marks a command class for the wizard palette with a display
 * name, an icon file name and zero or more group names, as on the outline and text style commands.
 */
using System;
using System.Collections.Generic;

namespace Alrato.DiG.CAD.Main.Attributes;

internal class TitleAttribute(string name) : Attribute
{
    /// <summary>
    /// 名称
    /// </summary>
    public string Name { get; set; } = name;

    /// <summary>
    /// 描述
    /// </summary>
    public string? Description { get; set; }

    /// <summary>
    /// 排序序号
    /// </summary>
    public double Order { get; set; }
}

/// <summary>
/// 参数化指令
/// </summary>
public class WizardCommandAttribute : Attribute
{
    /// <summary>
    /// 组名
    /// </summary>
    public List<string> GroupNames { get; } = [];


    /// <summary>
    /// 参数化指令
    /// </summary>
    /// <param name="name"></param>
    /// <param name="icon"></param>
    /// <param name="groupName"></param>
    public WizardCommandAttribute(string name, string icon,params string[] groupName)
    {   
        Name = name;
        Icon = icon;
        // Groups keep the given order. ("样式管理", "TextStyleManage.png", "基础信息") yields GroupNames
        // [基础信息], and passing no group leaves the list empty.
        GroupNames.AddRange(groupName);
    }

    /// <summary>
    /// 简称
    /// </summary>
    public string? WizardName { get; set; }
    
    /// <summary>
    /// 普通名称
    /// </summary>
    public string Name { get; }

    /// <summary>
    /// 命令小图标，通过【资源管理器/命令/MacroIcon/...png】找到对应图标Icon属性复制上去
    /// </summary>
    public string? Icon { get; set; }

    /// <summary>
    /// 描述
    /// </summary>
    public string? Description { get; internal set; }
}
