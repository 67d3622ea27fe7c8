/*
 * Client of the OCP HTTP API: JSON bodies (camelCase, enums as names) sent to routes under the
 * registered base URL, with the registered token as a bearer header. A failed status throws
 * HttpRequestException with the server's answer.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Threading;
using System.Threading.Tasks;

namespace Alrato.DiG.OcpApi;

/// <summary>
/// Callers register the base URL first: until then every request throws InvalidOperationException
/// from SendAsync. Both Register methods return this, so they chain. Only GetAsync reads the
/// answer, while the other calls only check its status.
/// </summary>
public interface IOcpApiClient
{
    IOcpApiClient RegisterBaseUrl(string baseUrl);
    IOcpApiClient RegisterToken(string token);
    Task<T> GetAsync<T>(string route, CancellationToken cancellationToken = default);
    Task PostAsync(string route, object body, CancellationToken cancellationToken = default);
    Task PutAsync(string route, object body, CancellationToken cancellationToken = default);
    Task DeleteAsync(string route, CancellationToken cancellationToken = default);
}

internal static class OcpJson
{
    /// <summary>
    /// The Web defaults give camelCase names on writing and case-insensitive matching on reading,
    /// and the converter writes enums by their names. The model classes and the library reader use
    /// these same options, so their files parse the same way as the API.
    /// </summary>
    internal static readonly JsonSerializerOptions Options = new(JsonSerializerDefaults.Web)
    {
        Converters = { new JsonStringEnumConverter() },
    };
}

public class OcpApiClient : IOcpApiClient
{
    /// <summary>
    /// A single static HttpClient serves all instances. The token goes on each request message
    /// rather than on the shared client, so clients with different tokens don't affect each other.
    /// </summary>
    private static readonly HttpClient Http = new();
    private Uri? _baseUrl;
    private string? _token;

    public IOcpApiClient RegisterBaseUrl(string baseUrl)
    {
        // The slash matters for new Uri(_baseUrl, route) in SendAsync. With a base path ending in
        // segment ocp and no slash, route api/configs would replace ocp. With the slash it
        // resolves under ocp/.
        _baseUrl = new Uri(baseUrl.EndsWith('/') ? baseUrl : baseUrl + "/");
        return this;
    }

    public IOcpApiClient RegisterToken(string token)
    {
        // While no token is registered, requests go out with no Authorization header.
        _token = token;
        return this;
    }

    public async Task<T> GetAsync<T>(string route, CancellationToken cancellationToken = default)
    {
        var text = await SendAsync(HttpMethod.Get, route, null, cancellationToken).ConfigureAwait(false);
        // A body of JSON null deserializes to null and becomes this HttpRequestException naming
        // the route. Text that is not valid JSON throws JsonException instead.
        return JsonSerializer.Deserialize<T>(text, OcpJson.Options)
               ?? throw new HttpRequestException($"OCP 接口 {route} 未返回数据。");
    }

    public Task PostAsync(string route, object body, CancellationToken cancellationToken = default) =>
        SendAsync(HttpMethod.Post, route, body, cancellationToken);

    public Task PutAsync(string route, object body, CancellationToken cancellationToken = default) =>
        SendAsync(HttpMethod.Put, route, body, cancellationToken);

    public Task DeleteAsync(string route, CancellationToken cancellationToken = default) =>
        SendAsync(HttpMethod.Delete, route, null, cancellationToken);

    private async Task<string> SendAsync(HttpMethod method, string route, object? body, CancellationToken cancellationToken)
    {
        if (_baseUrl == null) throw new InvalidOperationException("OCP 接口地址未注册。");
        using var request = new HttpRequestMessage(method, new Uri(_baseUrl, route));
        if (_token != null) request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", _token);
        // Serializing with the runtime type writes the actual class's properties, such as those of
        // a derived config passed as its base type.
        if (body != null)
            request.Content = new StringContent(JsonSerializer.Serialize(body, body.GetType(), OcpJson.Options),
                Encoding.UTF8, "application/json");
        using var response = await Http.SendAsync(request, cancellationToken).ConfigureAwait(false);
        // The body is read before the status check, so a failure message can carry the server's
        // own answer.
        var text = await response.Content.ReadAsStringAsync(cancellationToken).ConfigureAwait(false);
        // The status code is also set on the exception's StatusCode for callers that need to tell
        // failures apart.
        if (!response.IsSuccessStatusCode)
            throw new HttpRequestException($"OCP 接口 {method} {route} 失败: {(int)response.StatusCode} {text}",
                null, response.StatusCode);
        return text;
    }
}
