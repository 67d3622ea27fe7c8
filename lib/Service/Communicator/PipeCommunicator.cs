/*
 * Both directions of a pipe link between DiG programs: a server for calls coming in and a client for
 * calls going out to the peer's pipe _pipeName. Each program's communicator opens them in Start and
 * hands them to its action services, which attach their handlers through IActionServiceInitialize.
 */
using System;
using H.Pipes;

namespace Alrato.DiG.Service.Communicator;

public interface IActionServiceInitialize
{
    /// <summary>Attaches the service to a pipe connection.</summary>
    void Initialize(IPipeConnection<string> connection);
}

public abstract class PipeCommunicator(string pipeName) : IDisposable
{
    protected readonly string _pipeName = pipeName;
    protected PipeServer<string>? _server;
    protected PipeClient<string>? _client;

    /// <summary>Opens the server and the client and initializes the services with them.</summary>
    public abstract void Start(IActionServiceInitialize actionService, IActionServiceInitialize actionServiceClient);

    public virtual void Dispose()
    {
        _client?.DisposeAsync().AsTask().GetAwaiter().GetResult();
        _server?.DisposeAsync().AsTask().GetAwaiter().GetResult();
        _client = null;
        _server = null;
        GC.SuppressFinalize(this);
    }
}
