// Stand-in for H.Pipes (not served here): one connected pipe stream carrying length-prefixed UTF-8 frames.
using System;
using System.Buffers.Binary;
using System.Diagnostics;
using System.IO;
using System.IO.Pipes;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using H.Pipes.Args;

namespace H.Pipes
{
    public interface IPipeConnection<T> : IAsyncDisposable
    {
        event EventHandler<ConnectionMessageEventArgs<T>>? MessageReceived;
        Task WriteAsync(T value, CancellationToken cancellationToken = default);
    }

    /// <summary>One end of a connected pipe: a read loop raising MessageReceived, serialized writes.</summary>
    internal sealed class PipeConnection<T>(PipeStream stream) : IPipeConnection<T>, IDisposable
    {
        private readonly SemaphoreSlim _writeLock = new(1, 1);
        private int _closed;

        public event EventHandler<ConnectionMessageEventArgs<T>>? MessageReceived;
        public event EventHandler<ConnectionEventArgs<T>>? Disconnected;
        public bool IsConnected => _closed == 0 && stream.IsConnected;

        public void Start() => _ = Task.Run(ReadLoopAsync);

        private async Task ReadLoopAsync()
        {
            var header = new byte[4];
            try
            {
                while (true)
                {
                    await stream.ReadExactlyAsync(header).ConfigureAwait(false);
                    var body = new byte[BinaryPrimitives.ReadInt32LittleEndian(header)];
                    await stream.ReadExactlyAsync(body).ConfigureAwait(false);
                    var text = Encoding.UTF8.GetString(body);
                    var value = text is T t ? t : JsonSerializer.Deserialize<T>(text)!;
                    try
                    {
                        MessageReceived?.Invoke(this, new ConnectionMessageEventArgs<T>(this, value));
                    }
                    catch (Exception e)
                    {
                        // A failing handler is only written to the trace log, and reading goes on;
                        // this stub has no ExceptionOccurred event, which H.Pipes uses to report
                        // such errors.
                        Trace.TraceError("H.Pipes: MessageReceived handler failed: {0}", e);
                    }
                }
            }
            catch (Exception e) when (e is IOException or ObjectDisposedException or OperationCanceledException)
            {
                // The peer went away (end of stream) or this end was disposed.
            }
            finally
            {
                Dispose();
            }
        }

        public async Task WriteAsync(T value, CancellationToken cancellationToken = default)
        {
            var body = Encoding.UTF8.GetBytes(value as string ?? JsonSerializer.Serialize(value));
            var frame = new byte[4 + body.Length];
            BinaryPrimitives.WriteInt32LittleEndian(frame, body.Length);
            body.CopyTo(frame, 4);
            await _writeLock.WaitAsync(cancellationToken).ConfigureAwait(false);
            try
            {
                await stream.WriteAsync(frame, cancellationToken).ConfigureAwait(false);
                await stream.FlushAsync(cancellationToken).ConfigureAwait(false);
            }
            finally
            {
                _writeLock.Release();
            }
        }

        public void Dispose()
        {
            if (Interlocked.Exchange(ref _closed, 1) != 0) return;
            stream.Dispose();
            Disconnected?.Invoke(this, new ConnectionEventArgs<T>(this));
        }

        public ValueTask DisposeAsync()
        {
            Dispose();
            return ValueTask.CompletedTask;
        }
    }
}

namespace H.Pipes.Args
{
    public class ConnectionEventArgs<T>(IPipeConnection<T> connection) : EventArgs
    {
        public IPipeConnection<T> Connection { get; } = connection;
    }

    public class ConnectionMessageEventArgs<T>(IPipeConnection<T> connection, T message) : ConnectionEventArgs<T>(connection)
    {
        public T Message { get; } = message;
    }
}
