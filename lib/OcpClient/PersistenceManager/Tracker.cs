/*
 * Keeps settings objects in JSON files in DiGAppShared.UserSettingsFolder, one file per type
 * (<type name>.json). Track fills an object's public properties from its file; Persist writes them.
 */
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using Alrato.DiG.Core;

namespace Alrato.DiG.OcpClient.PersistenceManager;

public static class Tracker
{
    private static readonly JsonSerializerOptions Options = new() { WriteIndented = true };

    private static string FileOf(object target) =>
        Path.Combine(DiGAppShared.UserSettingsFolder, target.GetType().Name + ".json");

    /// <summary>Fills the target from its saved file; a target never saved keeps its values.</summary>
    public static T Track<T>(T target) where T : class
    {
        var file = FileOf(target);
        if (!File.Exists(file)) return target;
        var saved = JsonSerializer.Deserialize(File.ReadAllText(file), target.GetType(), Options);
        if (saved == null) return target;
        foreach (var p in target.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance)
                     .Where(p => p.CanRead && p.CanWrite && p.GetIndexParameters().Length == 0))
            p.SetValue(target, p.GetValue(saved));
        return target;
    }

    /// <summary>Writes the target to its file.</summary>
    public static void Persist(object target)
    {
        Directory.CreateDirectory(DiGAppShared.UserSettingsFolder);
        File.WriteAllText(FileOf(target), JsonSerializer.Serialize(target, target.GetType(), Options));
    }
}
