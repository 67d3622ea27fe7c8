/*
 * OCP API client for the CAD plug-in: the general client plus the CAD routes.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Alrato.DiG.OcpApi;
using Alrato.DiG.OcpApi.Models;

namespace Alrato.DiG.CAD.Public.Services;

public class OcpCADApiClient : OcpApiClient, IOcpCADApiClient
{
    public Task<NodeAndStyleParameterResult> QueryNodeAndStyleParamterBySystemAsync(string systemName,
        CancellationToken cancellationToken = default) =>
        GetAsync<NodeAndStyleParameterResult>(
            "api/cad/node-style-parameters?system=" + Uri.EscapeDataString(systemName), cancellationToken);
}
