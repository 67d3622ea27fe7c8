/*
 * Project configs kept on the OCP server: query by project and type (and drawing), add, update and
 * delete by config id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Alrato.DiG.Core.DiGConfigs;
using Alrato.DiG.OcpApi;

namespace Alrato.DiG.Service.DiGConfigs;

public interface IOcpDiGConfigsService
{
    Task<IReadOnlyList<DiGConfig>> QueryConfigs(string projectName, DiGConfigType type, string? drawingName = null);
    Task AddConfig(DiGConfig config);
    Task UpdateConfig(DiGConfig config);
    Task DeleteConfig(DiGConfig config);
}

public class OcpDiGConfigsService(IOcpApiClient client) : IOcpDiGConfigsService
{
    /// <summary>
    /// An interpolated enum gives its name, for example configType=Region. The list is read as the
    /// concrete class for the type and then exposed as DiGConfig. Any other type throws
    /// NotSupportedException before a request is sent, because the switch runs only after the route
    /// is built.
    /// </summary>
    public async Task<IReadOnlyList<DiGConfig>> QueryConfigs(string projectName, DiGConfigType type, string? drawingName = null)
    {
        var route = $"api/configs?projectName={Uri.EscapeDataString(projectName)}&configType={type}";
        if (drawingName != null) route += "&drawingName=" + Uri.EscapeDataString(drawingName);
        return type switch
        {
            DiGConfigType.Region => (await client.GetAsync<List<DiGRegionConfig>>(route).ConfigureAwait(false)).ToList<DiGConfig>(),
            DiGConfigType.Drawing => (await client.GetAsync<List<DiGDrawingConfig>>(route).ConfigureAwait(false)).ToList<DiGConfig>(),
            _ => throw new NotSupportedException(type.ToString()),
        };
    }

    /// <summary>
    /// Adding posts to the collection route. Update and delete address the config through its
    /// ConfigId.
    /// </summary>
    public Task AddConfig(DiGConfig config) => client.PostAsync("api/configs", config);

    public Task UpdateConfig(DiGConfig config) => client.PutAsync(RouteOf(config), config);

    public Task DeleteConfig(DiGConfig config) => client.DeleteAsync(RouteOf(config));

    /// <summary>
    /// Escaping keeps an id holding characters such as / or ? inside one path segment, instead of
    /// splitting the route or starting a query.
    /// </summary>
    private static string RouteOf(DiGConfig config) =>
        "api/configs/" + Uri.EscapeDataString(config.CadConfigurationData.ConfigId);
}
