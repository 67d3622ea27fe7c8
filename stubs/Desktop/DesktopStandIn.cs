// Stand-in for the DiG desktop client (it can't be had here): serves the pipe "Alrato.DiG.IDesktopActionService",
// answers GetActiveWorkspace with its workspace, prints the notifications the plug-in sends, calls the
// plug-in's pipe "Alrato.DiGICadActionService" (IsHealth, Open) and runs the OCP server stand-in.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Tasks;
using Alrato.DiG.Core.DiGSettings;
using Alrato.DiG.Core.Messages;
using H.IpcGenerators;
using H.Pipes;

namespace Alrato.DiG.Desktop;

public sealed class DesktopStandIn : IDisposable
{
    public const string PipeName = "Alrato.DiG.IDesktopActionService";
    public const string CadPipeName = "Alrato.DiGICadActionService";

    private readonly TextWriter _out;
    private readonly PipeServer<string> _server = new(PipeName);
    private readonly PipeClient<string> _cad = new(CadPipeName);
    private readonly OcpServer _ocp;
    private static readonly JsonSerializerOptions Readable = new() { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
    private TaskCompletionSource<string>? _reply;

    /// <param name="workspaceFolder">The synced workspace; default the Workspace folder beside the program.</param>
    /// <param name="output">Where it prints what it gets; default the console.</param>
    public DesktopStandIn(string? workspaceFolder = null, TextWriter? output = null)
    {
        _out = TextWriter.Synchronized(output ?? Console.Out);
        Workspace = new Workspace
        {
            LocalDirectory = Path.GetFullPath(workspaceFolder ?? Path.Combine(AppContext.BaseDirectory, "Workspace")),
            Token = Guid.NewGuid().ToString("N"),
            UserInfo = new UserInfo { Name = Environment.UserName },
        };
        _ocp = new OcpServer(Path.Combine(AppContext.BaseDirectory, "seed.json"), Workspace.Token, _out);
        _server.MessageReceived += async (_, e) =>
        {
            try { await AnswerAsync(e.Connection, e.Message); }
            catch (Exception ex) { _out.WriteLine("错误: " + ex.Message); }
        };
        _cad.MessageReceived += (_, e) => _reply?.TrySetResult(e.Message);
    }

    private async Task AnswerAsync(IPipeConnection<string> connection, string message)
    {
        var call = JsonNode.Parse(message)!.AsObject();
        var name = (string?)call["Name"];
        if (name == "GetActiveWorkspace")
        {
            var reply = ReturnMethodResultFactory.Create(JsonSerializer.Serialize(Workspace));
            await connection.WriteAsync(JsonSerializer.Serialize(reply));
            _out.WriteLine("GetActiveWorkspace → " + Workspace.LocalDirectory);
            return;
        }

        call.Remove("Type");
        call.Remove("Name");
        _out.WriteLine($"{name} {call.ToJsonString(Readable)}");
    }

    /// <summary>What GetActiveWorkspace answers; ApiBaseUrl is set by Start.</summary>
    public Workspace Workspace { get; }

    /// <summary>Starts the pipe server and the OCP server on http://127.0.0.1:port/ (0: a free port).</summary>
    public void Start(int port = 0)
    {
        if (port == 0)
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
        }

        _ocp.Start(port);
        Workspace.ApiBaseUrl = $"http://127.0.0.1:{port}/";
        _ = _server.StartAsync();
    }

    /// <summary>
    /// Sends "IsHealth" or "Open &lt;file&gt;" to the plug-in and returns its reply (null when none came:
    /// Open answers only on failure).
    /// </summary>
    public async Task<string?> CallCadAsync(string line)
    {
        var parts = line.Trim().Split(' ', 2);
        RunMethodRequest call = parts switch
        {
            ["IsHealth"] => new RunMethodRequest { Name = "IsHealth" },
            ["Open", var file] => new OpenCall { CadOpenFileMessage = new CadOpenFileMessage { File = Path.GetFullPath(file.Trim()) } },
            _ => throw new ArgumentException("用法: IsHealth | Open <文件>"),
        };
        if (!_cad.IsConnected)
        {
            using var connectTimeout = new CancellationTokenSource(TimeSpan.FromSeconds(3));
            try { await _cad.ConnectAsync(connectTimeout.Token); }
            catch (OperationCanceledException) { throw new InvalidOperationException("CAD 插件未连接。"); }
        }

        var reply = _reply = new TaskCompletionSource<string>(TaskCreationOptions.RunContinuationsAsynchronously);
        await _cad.WriteAsync(JsonSerializer.Serialize(call, call.GetType()));
        var wait = Task.Delay(call.Name == "Open" ? 1000 : 5000);
        return await Task.WhenAny(reply.Task, wait) == reply.Task ? reply.Task.Result : null;
    }

    public void Dispose()
    {
        _cad.DisposeAsync().AsTask().GetAwaiter().GetResult();
        _server.DisposeAsync().AsTask().GetAwaiter().GetResult();
        _ocp.Dispose();
    }

    private sealed class OpenCall : RunMethodRequest
    {
        public OpenCall() => Name = "Open";
        public CadOpenFileMessage CadOpenFileMessage { get; set; } = new();
    }
}
