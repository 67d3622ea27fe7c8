/*
 * Folders the DiG programs share on this machine: the app-data root, the CAD plug-in's log folder and
 * the per-user settings folder.
 */
using System;
using System.IO;

namespace Alrato.DiG.Core;

public static class DiGAppShared
{
    public static string AppDataFolder { get; } = Path.Combine(
        Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Alrato", "DiG");

    public static string CadLogFolder { get; } = Path.Combine(AppDataFolder, "Logs", "Cad");

    public static string UserSettingsFolder { get; } = Path.Combine(AppDataFolder, "Settings");
}
