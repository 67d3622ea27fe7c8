/*
 * The CAD part of the OCP API: node and style parameters of a system from the standard library.
 */
using System.Threading;
using System.Threading.Tasks;
using Alrato.DiG.OcpApi.Models;

namespace Alrato.DiG.OcpApi;

public interface IOcpCADApiClient : IOcpApiClient
{
    Task<NodeAndStyleParameterResult> QueryNodeAndStyleParamterBySystemAsync(string systemName,
        CancellationToken cancellationToken = default);
}
