// Stand-in for H.Pipes' PipeClient<T> (not served here): connects to a named pipe, waiting and reconnecting.
using System;
using System.IO.Pipes;
using System.Threading;
using System.Threading.Tasks;
using H.Pipes.Args;

namespace H.Pipes
{
    public sealed class PipeClient<T>(string pipeName) : IPipeConnection<T>
    {
        private readonly CancellationTokenSource _cts = new();
        private readonly SemaphoreSlim _connectLock = new(1, 1);
        private PipeConnection<T>? _connection;

        public string PipeName { get; } = pipeName;
        /// <summary>When true, a lost connection is re-established in the background.</summary>
        public bool AutoReconnect { get; set; }
        public bool IsConnected => _connection?.IsConnected ?? false;

        public event EventHandler<ConnectionMessageEventArgs<T>>? MessageReceived;
        public event EventHandler<ConnectionEventArgs<T>>? Connected;
        public event EventHandler<ConnectionEventArgs<T>>? Disconnected;

        /// <summary>Waits until the server is there, retrying, then raises Connected.</summary>
        public async Task ConnectAsync(CancellationToken cancellationToken = default)
        {
            using var linked = CancellationTokenSource.CreateLinkedTokenSource(_cts.Token, cancellationToken);
            var token = linked.Token;
            await _connectLock.WaitAsync(token).ConfigureAwait(false);
            try
            {
                while (!IsConnected)
                {
                    var stream = new NamedPipeClientStream(".", PipeName, PipeDirection.InOut, PipeOptions.Asynchronous);
                    try
                    {
                        await stream.ConnectAsync(500, token).ConfigureAwait(false);
                    }
                    catch (Exception e) when (e is TimeoutException or System.IO.IOException)
                    {
                        stream.Dispose();
                        await Task.Delay(200, token).ConfigureAwait(false);
                        continue;
                    }
                    catch
                    {
                        stream.Dispose();
                        throw;
                    }

                    var connection = new PipeConnection<T>(stream);
                    connection.MessageReceived += (_, e) => MessageReceived?.Invoke(this, e);
                    connection.Disconnected += OnConnectionLost;
                    _connection = connection;
                    connection.Start();
                    Connected?.Invoke(this, new ConnectionEventArgs<T>(this));
                }
            }
            finally
            {
                _connectLock.Release();
            }
        }

        private void OnConnectionLost(object? sender, ConnectionEventArgs<T> e)
        {
            Disconnected?.Invoke(this, new ConnectionEventArgs<T>(this));
            // AutoReconnect starts false in this stub, unlike H.Pipes' PipeClient, where it
            // defaults to true, so here a lost connection stays lost unless a caller turns it on.
            if (AutoReconnect && !_cts.IsCancellationRequested)
                _ = ConnectAsync().ContinueWith(t => _ = t.Exception, TaskContinuationOptions.OnlyOnFaulted);
        }

        public Task WriteAsync(T value, CancellationToken cancellationToken = default)
        {
            var connection = _connection;
            // Here a client that is not connected throws at once, unlike H.Pipes' PipeClient,
            // which first tries ConnectAsync when AutoReconnect is on.
            if (connection is not { IsConnected: true })
                throw new InvalidOperationException($"Pipe client {PipeName} is not connected.");
            return connection.WriteAsync(value, cancellationToken);
        }

        public ValueTask DisposeAsync()
        {
            _cts.Cancel();
            _connection?.Dispose();
            return ValueTask.CompletedTask;
        }
    }
}
