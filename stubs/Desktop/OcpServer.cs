// Stand-in for the OCP server (it can't be had here): the HTTP routes the lib's OCP clients call, on
// 127.0.0.1 only, answering from seed.json (projects, node/style parameters) and keeping configs in memory.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using System.Web;

namespace Alrato.DiG.Desktop;

internal sealed class OcpServer(string seedFile, string token, TextWriter output) : IDisposable
{
    private readonly JsonObject _seed = JsonNode.Parse(File.ReadAllText(seedFile))!.AsObject();
    private readonly Dictionary<string, JsonNode> _configs = new();
    private readonly HttpListener _listener = new();

    public void Start(int port)
    {
        _listener.Prefixes.Add($"http://127.0.0.1:{port}/");
        _listener.Start();
        _ = Task.Run(async () =>
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try { context = await _listener.GetContextAsync(); }
                catch (Exception) { return; }
                _ = Task.Run(() => HandleAsync(context));
            }
        });
    }

    private async Task HandleAsync(HttpListenerContext context)
    {
        var request = context.Request;
        int status;
        JsonNode? answer;
        try
        {
            var body = request.HasEntityBody
                ? JsonNode.Parse(await new StreamReader(request.InputStream, Encoding.UTF8).ReadToEndAsync())
                : null;
            (status, answer) = request.Headers["Authorization"] == "Bearer " + token
                ? Route(request.HttpMethod, request.Url!.AbsolutePath.Trim('/').Split('/').Select(Uri.UnescapeDataString).ToArray(),
                    HttpUtility.ParseQueryString(request.Url.Query), body)
                : (401, Error("令牌无效"));
        }
        catch (Exception e)
        {
            (status, answer) = (400, Error(e.Message));
        }

        output.WriteLine($"OCP {request.HttpMethod} {request.Url!.PathAndQuery} → {status}");
        var bytes = answer == null ? [] : Encoding.UTF8.GetBytes(answer.ToJsonString());
        context.Response.StatusCode = status;
        context.Response.ContentType = "application/json; charset=utf-8";
        await context.Response.OutputStream.WriteAsync(bytes);
        context.Response.Close();
    }

    private static JsonObject Error(string message) => new() { ["message"] = message };

    private (int, JsonNode?) Route(string method, string[] path, System.Collections.Specialized.NameValueCollection query, JsonNode? body)
    {
        var projects = _seed["projects"]!.AsArray();
        switch (method, path)
        {
            case ("GET", ["api", "projects"]):
                return (200, new JsonArray(projects.Select(p => (JsonNode)new JsonObject
                {
                    ["id"] = p!["id"]!.DeepClone(), ["name"] = p["name"]!.DeepClone(),
                    ["designType"] = p["designType"]!.DeepClone(), ["designer"] = p["designer"]!.DeepClone(),
                }).ToArray()));
            case ("GET", ["api", "projects", var id, "tree"]):
                var project = projects.FirstOrDefault(p => (string?)p!["id"] == id)?.DeepClone();
                if (project == null) return (404, Error("没有项目 " + id));
                if (query["drawings"] != "true") RemoveDrawings(project);
                return (200, project);
            case ("GET", ["api", "cad", "node-style-parameters"]):
                var parameters = _seed["nodeStyleParameters"]![query["system"] ?? ""];
                return parameters == null
                    ? (404, Error("没有系统 " + query["system"]))
                    : (200, new JsonObject { ["systemName"] = query["system"], ["data"] = parameters.ToJsonString() });
        }

        lock (_configs)
        {
            switch (method, path)
            {
                case ("GET", ["api", "configs"]):
                    return (200, new JsonArray(_configs.Values.Where(c =>
                    {
                        var data = c["cadConfigurationData"]!;
                        return (string?)data["projectName"] == query["projectName"] && (string?)data["configType"] == query["configType"]
                            && (query["drawingName"] == null || (string?)data["drawingName"] == query["drawingName"]);
                    }).Select(c => c.DeepClone()).ToArray()));
                case ("POST", ["api", "configs"]):
                    var newId = (string?)body?["cadConfigurationData"]?["configId"];
                    if (string.IsNullOrEmpty(newId)) return (400, Error("缺少 configId"));
                    if (!_configs.TryAdd(newId, body!)) return (409, Error("配置已存在 " + newId));
                    return (201, body);
                case ("PUT", ["api", "configs", var id]):
                    if (body == null || !_configs.ContainsKey(id)) return (404, Error("没有配置 " + id));
                    _configs[id] = body;
                    return (200, body);
                case ("DELETE", ["api", "configs", var id]):
                    return _configs.Remove(id) ? (204, null) : (404, Error("没有配置 " + id));
            }
        }

        return (404, Error("没有接口 " + method + " /" + string.Join('/', path)));
    }

    private static void RemoveDrawings(JsonNode project)
    {
        project.AsObject().Remove("drawings");
        foreach (var child in project["children"]?.AsArray() ?? []) RemoveDrawings(child!);
    }

    public void Dispose() => _listener.Close();
}
