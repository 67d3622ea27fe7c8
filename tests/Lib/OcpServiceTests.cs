/*
 * Runs the config and project services against the HTTP server of a DesktopStandIn. xUnit makes a
 * new class instance per test, so each test gets a freshly started desktop, and Dispose stops it
 * again. One test adds, queries, updates and deletes configs. The other parses drawing paths under
 * the workspace into a project tree.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Alrato.DiG.Core.DiGConfigs;
using Alrato.DiG.Core.DiGProjects;
using Alrato.DiG.Core.DiGSettings;
using Alrato.DiG.Desktop;
using Alrato.DiG.OcpApi;
using Alrato.DiG.Service.DiGConfigs;
using Alrato.DiG.Service.Projects;
using Xunit;

namespace Alrato.DiG.Tests.Lib;

/// <summary>The OCP services against the desktop stand-in's HTTP server, as the plug-in reaches them.</summary>
[Collection("Desktop")]
public sealed class OcpServiceTests : IDisposable
{
    /// <summary>
    /// TextWriter.Null discards whatever the desktop prints.
    /// </summary>
    private readonly DesktopStandIn _desktop = new(output: TextWriter.Null);
    private readonly OcpApiClient _api = new();

    public OcpServiceTests()
    {
        _desktop.Start();
        // The base URL and token are registered before any service call uses the client.
        _api.RegisterBaseUrl(_desktop.Workspace.ApiBaseUrl).RegisterToken(_desktop.Workspace.Token);
    }

    public void Dispose() => _desktop.Dispose();

    [Fact]
    public async Task Configs_are_added_queried_updated_and_deleted()
    {
        var service = new OcpDiGConfigsService(_api);
        var config = DiGRegionConfig.Create("DEMO", "给水", "给水系统", new UserInfo { Name = "u" },
            [new RegionParameter { Name = "管径", Value = "50" }]);
        await service.AddConfig(config);
        await service.AddConfig((DiGRegionConfig)config.Clone());
        // A drawing config for 总平面图 pointing at file F001.
        await service.AddConfig(DiGDrawingConfig.Create("DEMO", "总平面图", null, new FileItem { Id = "F001" }));

        var regions = (await service.QueryConfigs("DEMO", DiGConfigType.Region)).Cast<DiGRegionConfig>().ToList();
        Assert.Equal(2, regions.Select(c => c.CadConfigurationData.ConfigId).Distinct().Count());
        // Filtering by drawing name returns only that drawing's config; another name, as below,
        // gives none.
        var drawing = Assert.Single(await service.QueryConfigs("DEMO", DiGConfigType.Drawing, "总平面图"));
        Assert.Equal("F001", Assert.IsType<DiGDrawingConfig>(drawing).DrawingId);
        Assert.Empty(await service.QueryConfigs("DEMO", DiGConfigType.Drawing, "一层平面图"));

        var stored = regions.Single(c => c.CadConfigurationData.ConfigId == config.CadConfigurationData.ConfigId);
        Assert.Equal(("u", "50"), (stored.CadConfigurationData.Creator, stored.Data.Single().Value));
        // The value is changed in place and sent back; the re-query below confirms the server
        // stored 65.
        stored.Data[0].Value = "65";
        await service.UpdateConfig(stored);
        var updated = (await service.QueryConfigs("DEMO", DiGConfigType.Region)).Cast<DiGRegionConfig>()
            .Single(c => c.CadConfigurationData.ConfigId == config.CadConfigurationData.ConfigId);
        Assert.Equal("65", updated.Data[0].Value);

        await service.DeleteConfig(updated);
        // Only the clone is left after the delete.
        Assert.Single(await service.QueryConfigs("DEMO", DiGConfigType.Region));
        // Deleting an id that is already gone fails with an HTTP error rather than passing
        // silently.
        await Assert.ThrowsAsync<HttpRequestException>(() => service.DeleteConfig(updated));
    }

    [Fact]
    public async Task Project_is_parsed_from_a_drawing_path()
    {
        var provider = new DiGProjectProvider(_api);
        var folder = Path.Combine(_desktop.Workspace.LocalDirectory, "DEMO");
        // Expected path: LocalDirectory/DEMO/B1/PLAN.dwg.
        var plan = Path.Combine(folder, "B1", "PLAN.dwg");

        var project = await provider.ParseFromDrawingAsync(plan, true);
        var drawings = DiGProject.GetAllNodesRecursive(project).OfType<DiGDrawing>().ToList();
        var drawing = drawings.Single(d => d.FilePath == plan);
        Assert.Equal(("DEMO", DesignType.Detail), (project.Name, project.DesignType));
        // The B1 folder maps to the 单体 named 1#楼, whose parent is the project itself.
        Assert.Equal(("1#楼", DesignType.单体), (drawing.Parent!.Name, drawing.Parent.DesignType));
        Assert.Same(project, drawing.Parent.Parent);
        Assert.Equal("F002", drawing.FileItem!.Id);
        // DRAWING.dwg lies directly in the project folder and hangs on the project node.
        Assert.Same(project, drawings.Single(d => d.FilePath == Path.Combine(folder, "DRAWING.dwg")).Parent);
        Assert.All(drawings, d => Assert.True(File.Exists(d.FilePath)));

        // A file the server does not know still yields the project, but no drawing node is made
        // for it.
        var unknown = await provider.ParseFromDrawingAsync(Path.Combine(folder, "B1", "OTHER.dwg"), true);
        Assert.Equal("DEMO", unknown.Name);
        Assert.DoesNotContain(DiGProject.GetAllNodesRecursive(unknown).OfType<DiGDrawing>(), d => d.FilePath.EndsWith("OTHER.dwg"));

        // A folder that is not a known project makes parsing throw InvalidOperationException.
        await Assert.ThrowsAsync<InvalidOperationException>(() =>
            provider.ParseFromDrawingAsync(Path.Combine(_desktop.Workspace.LocalDirectory, "OTHER", "A.dwg"), true));
    }
}
