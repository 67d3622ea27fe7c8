/*
 * Configs the OCP server keeps per project: region configs (a system's parameters, several per
 * project) and drawing configs (which region config a drawing uses). CadConfigurationData is what the
 * server files them by.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using Alrato.DiG.Core.DiGSettings;

namespace Alrato.DiG.Core.DiGConfigs;

public enum DiGConfigType
{
    Region,
    Drawing,
}

/// <summary>What a pending edit of a region config will do on the server.</summary>
public enum DiGRegionAction
{
    None,
    Add,
    Modify,
    Delete,
}

public class CadConfigurationData
{
    public string ConfigId { get; set; } = string.Empty;
    public string Name { get; set; } = string.Empty;
    public string ProjectName { get; set; } = string.Empty;
    public DiGConfigType ConfigType { get; set; }
    public string? DrawingName { get; set; }
    public string? Creator { get; set; }

    internal static CadConfigurationData New(string projectName, string name, DiGConfigType type, UserInfo? userInfo) => new()
    {
        ConfigId = Guid.NewGuid().ToString("N"),
        Name = name,
        ProjectName = projectName,
        ConfigType = type,
        Creator = userInfo?.Name,
    };
}

public abstract class DiGConfig
{
    public CadConfigurationData CadConfigurationData { get; set; } = new();
}

public class DiGRegionConfig : DiGConfig, ICloneable
{
    public string SystemName { get; set; } = string.Empty;
    public List<RegionParameter> Data { get; set; } = new();
    public DateTime ModifiedTime { get; set; }

    public static DiGRegionConfig Create(string projectName, string name, string systemName, UserInfo? userInfo,
        IEnumerable<RegionParameter> parameters) => new()
    {
        CadConfigurationData = CadConfigurationData.New(projectName, name, DiGConfigType.Region, userInfo),
        SystemName = systemName,
        Data = parameters.ToList(),
        ModifiedTime = DateTime.Now,
    };

    /// <summary>A deep copy that is a new config: it gets its own id.</summary>
    public object Clone()
    {
        var copy = JsonSerializer.Deserialize<DiGRegionConfig>(JsonSerializer.Serialize(this))!;
        copy.CadConfigurationData.ConfigId = Guid.NewGuid().ToString("N");
        return copy;
    }
}

public class DiGDrawingConfig : DiGConfig
{
    /// <summary>The drawing's FileItem.Id.</summary>
    public string DrawingId { get; set; } = string.Empty;
    public string? ActiveRegionInfoConfigId { get; set; }

    public static DiGDrawingConfig Create(string projectName, string drawingName, UserInfo? userInfo, DiGProjects.FileItem fileItem)
    {
        var data = CadConfigurationData.New(projectName, drawingName, DiGConfigType.Drawing, userInfo);
        data.DrawingName = drawingName;
        return new DiGDrawingConfig { CadConfigurationData = data, DrawingId = fileItem.Id };
    }
}

/// <summary>One parameter of a region config: a value picked from Options or typed, or an expression.</summary>
public class RegionParameter
{
    public string Name { get; set; } = string.Empty;
    public string? Value { get; set; }
    public string[] Options { get; set; } = [];
    public string? Expression { get; set; }
    public string? GroupName { get; set; }
    /// <summary>A 手边 (base) parameter, entered as a number.</summary>
    public bool Shoubian { get; set; }
}
