/*
 * Per-user settings of the CAD plug-in, kept as JSON in DiGAppShared.UserSettingsFolder.
 * Tracker.Track fills an instance from the saved file; Save writes it back.
 */
using Alrato.DiG.OcpClient.PersistenceManager;

namespace Alrato.DiG.Core.DiGSettings;

public class UserSettings
{
    public PluginMenuSettings? PluginMenuSettings { get; set; }

    public void Save() => Tracker.Persist(this);
}

/// <summary>Sizes of the wizard palette.</summary>
public class PluginMenuSettings
{
    public int FontSize { get; set; }
    public int RowHeight { get; set; }
}
