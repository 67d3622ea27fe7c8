/*
 * Results of the OCP API and items of the standard library the desktop client syncs.
 */
using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Alrato.DiG.OcpApi.Models;

/// <summary>A node of the standard library, by the system it belongs to.</summary>
public class StandardNodeDataItem
{
    public string SystemName { get; set; } = string.Empty;
}

/// <summary>The server keeps a system's node and style parameters as a JSON text in Data.</summary>
public class NodeAndStyleParameterResult
{
    public string SystemName { get; set; } = string.Empty;
    public string? Data { get; set; }

    [JsonIgnore]
    public NodeAndStyleParameter? DeserializedData =>
        Data == null ? null : JsonSerializer.Deserialize<NodeAndStyleParameter>(Data, OcpJson.Options);
}

public class NodeAndStyleParameter
{
    /// <summary>Node parameters, each with the values it may take.</summary>
    public List<NodeParameterKey> Keys { get; set; } = new();
    /// <summary>Names of the 手边 (base) parameters, entered as numbers.</summary>
    public List<string> Shoubian { get; set; } = new();
}

public class NodeParameterKey
{
    public string Name { get; set; } = string.Empty;
    public List<string>? Values { get; set; }
}
