/*
 * Starts both directions of the pipe link. A server pipe receives calls from the desktop
 * application. An auto-reconnecting client pipe connects to the desktop pipe named in the base
 * constructor. Each time that client pipe connects, a CadStarted message with the local time and
 * host process id is sent through DesktopActionServiceClient.
 */
using System;
using System.Diagnostics;
using Alrato.DiG.Core.Messages;
using Alrato.DiG.Service.Communicator;
using H.Pipes;
using H.Pipes.Args;

namespace Alrato.DiG.CAD.Main.Services;

public class CadPipeCommunicator(DesktopActionServiceClient desktopActionServiceClient)
    : PipeCommunicator("Alrato.DiG.IDesktopActionService")
{
    private readonly DesktopActionServiceClient _desktopActionServiceClient = desktopActionServiceClient;

    public bool DesktopClientConnected => _client?.IsConnected ?? false;

    public override void Start(IActionServiceInitialize actionService,
        IActionServiceInitialize actionServiceClient)
    {
        // A non-null _server marks the communicator as started, so a second Start throws.
        if (this._server != null) throw new InvalidOperationException("管道已经启动！");
        this._server = new PipeServer<string>("Alrato.DiGICadActionService");
        this._client = new PipeClient<string>(_pipeName) { AutoReconnect = true };
        _client.Connected += ClientConnectedHandler;

        // Both services attach their handlers before StartAsync and ConnectAsync run, so no early
        // message arrives unhandled.
        actionService.Initialize(_server);
        actionServiceClient.Initialize(_client);

        // Both tasks are discarded, so errors from starting or connecting are not observed here.
        _ = _server.StartAsync();
        _ = _client.ConnectAsync();
    }

    private void ClientConnectedHandler(object? sender, ConnectionEventArgs<string> e)
    {
        // With AutoReconnect this runs on every reconnect, so the desktop side can receive
        // CadStarted several times for one process.
        _desktopActionServiceClient.CadStarted(new CadStartedMessage
        {
            DateTime = DateTime.Now,
            ProcessId = Process.GetCurrentProcess().Id
        });
    }

    public override void Dispose()
    {
        if (_client != null)
        {
            // The handler is removed before base disposal so it cannot fire during teardown.
            _client.Connected -= ClientConnectedHandler;
        }

        base.Dispose();
    }
}
