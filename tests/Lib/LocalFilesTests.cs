/*
 * Covers local persistence and polling. UserSettings saved by one instance are read back by
 * Tracker into a new one. Library files load from the Workspace folder beside the test binaries.
 * PollyUtils.Poll is checked for its result, its timeout and its cancellation.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Alrato.DiG.Core.DiGSettings;
using Alrato.DiG.Infrastructure.Utils;
using Alrato.DiG.OcpApi.Models;
using Alrato.DiG.OcpClient.PersistenceManager;
using Alrato.DiG.Service.Projects;
using Xunit;

namespace Alrato.DiG.Tests.Lib;

public class LocalFilesTests
{
    [Fact]
    public void Settings_saved_are_tracked_back_into_a_new_instance()
    {
        new UserSettings { PluginMenuSettings = new PluginMenuSettings { FontSize = 15, RowHeight = 34 } }.Save();

        // Track fills the fresh instance from what Save wrote.
        var tracked = Tracker.Track(new UserSettings());

        Assert.Equal((15, 34), (tracked.PluginMenuSettings!.FontSize, tracked.PluginMenuSettings.RowHeight));
    }

    [Fact]
    public void Library_file_is_read_from_the_workspace_and_a_missing_one_gives_none()
    {
        var provider = new LibraryInfoProvider();
        // Every item in the shipped Workspace library belongs to 给水系统.
        var synced = provider.LoadLibsFile<StandardNodeDataItem>(Path.Combine(AppContext.BaseDirectory, "Workspace"));

        Assert.Equal(["给水系统"], synced.Select(i => i.SystemName).Distinct());
        // A random folder that does not exist gives an empty result, not an exception.
        Assert.Empty(provider.LoadLibsFile<StandardNodeDataItem>(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())));
    }

    [Fact]
    public async Task Poll_returns_when_done_fails_with_the_message_after_the_timeout_and_stops_on_the_token()
    {
        var calls = 0;
        // Poll calls the function every 10 ms until the flag is true; the third call returns
        // (true, 3), so Poll yields 3.
        Assert.Equal(3, await PollyUtils.Poll(() => (++calls == 3, calls), "x", TimeSpan.FromMilliseconds(10), TimeSpan.FromSeconds(5), null));

        var e = await Assert.ThrowsAsync<TimeoutException>(() =>
            PollyUtils.Poll(() => (false, 0), "无法连接", TimeSpan.FromMilliseconds(10), TimeSpan.FromMilliseconds(200), null));
        Assert.Equal("无法连接", e.Message);

        using var cts = new CancellationTokenSource(200);
        // With no timeout, only the token ends the poll; ThrowsAny also accepts derived types such
        // as TaskCanceledException.
        await Assert.ThrowsAnyAsync<OperationCanceledException>(() =>
            PollyUtils.Poll(() => (false, 0), "x", TimeSpan.FromMilliseconds(10), null, null, cts.Token));
    }
}
