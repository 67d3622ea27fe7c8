/*
 * Reads the standard library the desktop client syncs into the workspace folder: one JSON array per
 * item type, in Libs/<type name>.json.
 */
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using Alrato.DiG.OcpApi;

namespace Alrato.DiG.Service.Projects;

public class LibraryInfoProvider : ILibraryInfoProvider
{
    public IReadOnlyList<T> LoadLibsFile<T>(string localDirectory)
    {
        var file = Path.Combine(localDirectory, "Libs", typeof(T).Name + ".json");
        if (!File.Exists(file)) return [];
        return JsonSerializer.Deserialize<List<T>>(File.ReadAllText(file), OcpJson.Options) ?? [];
    }
}
