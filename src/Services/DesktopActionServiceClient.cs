/*
 * Sends calls from the add-in to the desktop application over the connection given to Initialize.
 * Each notification method serializes a named RunMethodRequest and writes it. Write failures are
 * reported through ExceptionOccurred instead of being thrown. GetActiveWorkspace is the only call
 * that waits for an answer: it attaches a one-time MessageReceived handler, writes the request,
 * and completes a TaskCompletionSource from the next incoming message. While that wait is open, a
 * flag makes every other call throw InvalidOperationException, so at most one reply is
 * outstanding.
 */
using Alrato.DiG.Core;
using Alrato.DiG.Core.Messages;
using Alrato.DiG.Service.Communicator;
using H.IpcGenerators;
using H.Pipes;
using H.Pipes.Args;
using System;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Interop;

namespace Alrato.DiG.CAD.Main.Services
{
    public class DesktopActionServiceClient : IDesktopActionService, IActionServiceInitialize
    {
        /// <summary>
        /// Set only by GetActiveWorkspace and cleared when its awaited reply completes or fails.
        /// </summary>
        bool isWaitingForServerResponse = false;

        /// <summary>
        /// How long GetActiveWorkspace waits for the reply before it fails with TimeoutException.
        /// </summary>
        static readonly TimeSpan ReplyTimeout = TimeSpan.FromSeconds(5);

        IPipeConnection<string>? _connection;
        /// <summary>
        /// Calls made before Initialize fail here; the notification methods report that failure
        /// through ExceptionOccurred rather than throwing.
        /// </summary>
        IPipeConnection<string> Connection => _connection ?? throw new InvalidOperationException("You need to call Initialize() first.");

        public event EventHandler<Exception>? ExceptionOccurred;

        private void OnExceptionOccurred(Exception exception)
        {
            ExceptionOccurred?.Invoke(this, exception);
        }

        private void ThrowIfWaitingForServer()
        {
            if (isWaitingForServerResponse)
            {
                throw new InvalidOperationException("Cannot perform this operation while waiting for server response.");
            }
        }

        public void Initialize(IPipeConnection<string> connection)
        {
            _connection = connection ?? throw new ArgumentNullException(nameof(connection));
        }

        public async Task Login(LoginMessage message)
        {
            // The busy check sits outside the try, so its exception reaches the caller instead of
            // ExceptionOccurred; the other notification methods follow the same pattern.
            this.ThrowIfWaitingForServer();

            try
            {
                await this.WriteAsync(new LoginClientMethod(message)).ConfigureAwait(false);
            }
            catch (Exception exception)
            {
                OnExceptionOccurred(exception);
            }
        }

        public async Task StartDesign(StartDesignMessage message)
        {
            this.ThrowIfWaitingForServer();

            try
            {
                await this.WriteAsync(new StartDesignClientMethod(message)).ConfigureAwait(false);
            }
            catch (Exception exception)
            {
                OnExceptionOccurred(exception);
            }
        }

        public async Task CadStarted(CadStartedMessage message)
        {
            this.ThrowIfWaitingForServer();

            try
            {
                await this.WriteAsync(new CadStartedClientMethod(message)).ConfigureAwait(false);
            }
            catch (Exception exception)
            {
                OnExceptionOccurred(exception);
            }
        }

        public async Task CadExit(CadExitMessage message)
        {
            this.ThrowIfWaitingForServer();

            try
            {
                await this.WriteAsync(new CadExitClientMethod(message)).ConfigureAwait(false);
            }
            catch (Exception exception)
            {
                OnExceptionOccurred(exception);
            }
        }

        public async Task FileClosedInCad(CadFileClosedMessage cadFileColoedMessage)
        {
            this.ThrowIfWaitingForServer();

            try
            {
                await this.WriteAsync(new FileClosedInCadClientMethod(cadFileColoedMessage)).ConfigureAwait(false);
            }
            catch (Exception exception)
            {
                OnExceptionOccurred(exception);
            }
        }

        public async Task<string?> GetActiveWorkspace()
        {
            this.ThrowIfWaitingForServer();
            // The local handler below completes this task. The reply is matched only by being the
            // next message received, not by any request id.
            TaskCompletionSource<string?> tcs = new TaskCompletionSource<string?>();
            this.isWaitingForServerResponse = true;

            try
            {
                // Subscribing before writing ensures a reply that arrives immediately after the
                // write is still seen.
                this.Connection.MessageReceived += HandleGetActiveWorkspaceMessageReceived;

                await this.WriteAsync(new GetActiveWorkspaceClientMethod()).ConfigureAwait(false);

                // A reply lost with a closed application or a dropped pipe ends in TimeoutException.
                var result = await tcs.Task.WaitAsync(ReplyTimeout);
                this.isWaitingForServerResponse = false;
                return result;
            }
            catch (Exception exception)
            {
                // The handler detaches itself only after a reply it could read, so a failed write, a
                // timeout or an unreadable reply leaves it to be detached here.
                if (_connection != null) _connection.MessageReceived -= HandleGetActiveWorkspaceMessageReceived;
                this.isWaitingForServerResponse = false;
                OnExceptionOccurred(exception);
                // After clearing the flag and reporting through ExceptionOccurred, the same
                // exception is rethrown to the caller.
                return await Task.FromException<string?>(exception);
            }

            // Runs for whatever message comes next on the connection, whether or not it answers
            // this request.
            void HandleGetActiveWorkspaceMessageReceived(object? sender, ConnectionMessageEventArgs<string> e)
            {
                try
                {
                    var json = e.Message ?? throw new ArgumentException("Message property of received H.Pipes.Args.ConnectionMessageEventArgs<string> object is null");
                    string? workspace = null;
                    var returnResult = JsonSerializer.Deserialize<ReturnMethodResultRequest>(json);
                    // A reply whose ResultType is not "String", or whose Result is null, leaves
                    // workspace null and faults the task with JsonException.
                    if (returnResult?.ResultType == "String")
                    {
                        var stringResult = JsonSerializer.Deserialize<ReturnMethodResultRequest<string>>(json);
                        if (stringResult != null)
                        {
                            workspace = stringResult.Result;
                        }
                    }

                    // Unsubscribing before completing the task makes the handler consume exactly one
                    // message.
                    this.Connection.MessageReceived -= HandleGetActiveWorkspaceMessageReceived;
                    if (workspace == null)
                    {
                        tcs.SetException(new JsonException("Failed to deserialize JSON result"));
                    }
                    else
                    {
                        tcs.SetResult(workspace);
                    }
                }
                catch (Exception exception)
                {
                    // A message that does not deserialize fails the waiting call instead of leaving
                    // it without an answer; the catch above then detaches this handler.
                    tcs.TrySetException(exception);
                }
            }
        }

        private async Task WriteAsync<T>(T method, CancellationToken cancellationToken = default)
            where T : RpcRequest
        {
            // T is the concrete method class at each call site, so its extra properties such as
            // Message are included in the JSON.
            var json = JsonSerializer.Serialize(method);
            await this.Connection.WriteAsync(json, cancellationToken).ConfigureAwait(false);
        }
    }
}
