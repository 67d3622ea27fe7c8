// Stand-in for H.Pipes' PipeServer<T> (not served here): accepts any number of clients on a named pipe.
using System;
using System.Collections.Generic;
using System.IO.Pipes;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using H.Pipes.Args;

namespace H.Pipes
{
    public sealed class PipeServer<T>(string pipeName) : IPipeConnection<T>
    {
        private readonly List<PipeConnection<T>> _connections = new();
        private readonly CancellationTokenSource _cts = new();
        private bool _started;

        public string PipeName { get; } = pipeName;

        /// <summary>Raised for a message from any client; <c>Connection</c> is that client.</summary>
        public event EventHandler<ConnectionMessageEventArgs<T>>? MessageReceived;

        /// <summary>Opens the pipe (a name already served elsewhere throws here) and accepts clients in the background.</summary>
        public Task StartAsync(CancellationToken cancellationToken = default)
        {
            if (_started) throw new InvalidOperationException($"Pipe server {PipeName} is already started.");
            _started = true;
            var first = CreateStream();
            var token = CancellationTokenSource.CreateLinkedTokenSource(_cts.Token, cancellationToken).Token;
            _ = AcceptLoopAsync(first, token);
            return Task.CompletedTask;
        }

        /// <summary>
        /// Every client here connects to this one pipe name, with a new server instance waiting for
        /// each client. H.Pipes instead does a handshake on this name and moves each client to a
        /// pipe with its own name.
        /// </summary>
        private NamedPipeServerStream CreateStream() => new(PipeName, PipeDirection.InOut,
            NamedPipeServerStream.MaxAllowedServerInstances, PipeTransmissionMode.Byte, PipeOptions.Asynchronous);

        private async Task AcceptLoopAsync(NamedPipeServerStream stream, CancellationToken token)
        {
            while (true)
            {
                try
                {
                    await stream.WaitForConnectionAsync(token).ConfigureAwait(false);
                }
                catch (Exception)
                {
                    stream.Dispose();
                    return;
                }

                var connection = new PipeConnection<T>(stream);
                connection.MessageReceived += (_, e) => MessageReceived?.Invoke(this, e);
                connection.Disconnected += (_, _) => { lock (_connections) _connections.Remove(connection); };
                lock (_connections) _connections.Add(connection);
                connection.Start();
                stream = CreateStream();
            }
        }

        /// <summary>Writes the message to every connected client.</summary>
        public Task WriteAsync(T value, CancellationToken cancellationToken = default)
        {
            PipeConnection<T>[] targets;
            lock (_connections) targets = _connections.Where(c => c.IsConnected).ToArray();
            return Task.WhenAll(targets.Select(c => c.WriteAsync(value, cancellationToken)));
        }

        public ValueTask DisposeAsync()
        {
            _cts.Cancel();
            PipeConnection<T>[] all;
            lock (_connections) all = _connections.ToArray();
            foreach (var connection in all) connection.Dispose();
            return ValueTask.CompletedTask;
        }
    }
}
