/*
 * Handles the add-in's side of the pipe calls. Initialize subscribes to JSON messages on one
 * connection and reads each message three ways: as RpcRequest for Type, as RunMethodRequest for
 * Name, then as the concrete method class. It then sends the message to IsHealth or Open. IsHealth
 * writes the host process id back, while Open runs on the UI dispatcher and writes no reply. Any
 * failure in the handler raises ExceptionOccurred and writes a failed ReturnMethodResultRequest
 * with the exception message back on the same connection. Each call to Initialize attaches one
 * more handler, so calling it twice on a connection handles every message twice.
 */
using System;
using System.Diagnostics;
using System.Threading.Tasks;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.Runtime;
using Autodesk.Windows;
using Alrato.DiG.Core;
using Alrato.DiG.Core.Messages;
using Alrato.DiG.Service.Communicator;
using H.IpcGenerators;
using H.Pipes;
using H.Pipes.Args;
using Serilog;
using AcadApp = Autodesk.AutoCAD.ApplicationServices.Application;

namespace Alrato.DiG.CAD.Main.Services;

public class CadActionService(ILogger? logger) : ICadActionService, IActionServiceInitialize
{
    private readonly ILogger? _logger = logger;

    /// <summary>
    /// The process id it returns is the same id that Open compares against
    /// CadOpenFileMessage.ProcessId.
    /// </summary>
    public Task<int> IsHealth() => Task.FromResult(Process.GetCurrentProcess().Id);

    public async Task Open(CadOpenFileMessage cadOpenFileMessage)
    {
        //如果进程ID和启动CAD的进程ID不一致，则不响应此命令
        if (cadOpenFileMessage.ProcessId != null &&
            Process.GetCurrentProcess().Id != cadOpenFileMessage.ProcessId)
        {
            // A null ProcessId skips the check, so every instance that receives the request opens
            // the file.
            return;
        }

        // Document work is queued onto the dispatcher of the application menu window so it runs on
        // that window's thread. The await lasts until the queued action has run.
        await Autodesk.Windows.ComponentManager.ApplicationMenu.MenuWindow.Dispatcher.BeginInvoke(new Action(() =>
        {
            try
            {
                // The false argument opens the drawing for writing rather than read-only.
                var doc = AcadApp.DocumentManager.Open(cadOpenFileMessage.File, false);
                if (doc == null)
                {
                    AcadApp.ShowAlertDialog(
                        $"无法打开来自客户端的请求文件：{cadOpenFileMessage.File}");
                    return;
                }

                doc.Editor.WriteMessage("打开成功，开始设计！");
            }
            catch (System.Exception e)
            {
                // Errors caught here are shown and logged but never reach Initialize's catch, so a
                // failed open sends no failure reply to the peer.
                AcadApp.ShowAlertDialog(e.Message);
                this._logger?.Error("打开失败: {@Exception}", e);
            }
        }));
    }

    public void Initialize(IPipeConnection<string> connection)
    {
        if (connection is null)
            throw new ArgumentNullException(nameof(connection));

        connection.MessageReceived += async (_, args) =>
        {
            try
            {
                var json = args.Message ?? throw new InvalidOperationException("Message is null.");
                // If Type is not RunMethod, the message is ignored and nothing is written back.
                var message = Deserialize<RpcRequest>(json);
                if (message.Type == RpcRequestType.RunMethod)
                {
                    var method = Deserialize<RunMethodRequest>(json);
                    // A name other than IsHealth or Open matches no case and gets no reply.
                    switch (method.Name)
                    {
                        case "IsHealth":
                            var isHealth = Deserialize<IsHealthServerMethod>(json);
                            {
                                var returnResult = ReturnMethodResultFactory.Create(await IsHealth());
                                var returnResultString = Serialize(returnResult);
                                await connection.WriteAsync(returnResultString).ConfigureAwait(false);
                            }
                            break;
                        case "Open":
                            var open = Deserialize<OpenServerMethod>(json);
                            {
                                // On success nothing is written back, so the peer must not wait
                                // for a result from Open.
                                await Open(open.CadOpenFileMessage);
                            }
                            break;
                    }
                }
            }
            catch (System.Exception e)
            {
                OnExceptionOccurred(e);
                // The failure reply goes out where the normal result would, with success false and
                // the exception text.
                var returnResult = new ReturnMethodResultRequest(false, e.Message);
                var returnResultString = Serialize(returnResult);
                await connection.WriteAsync(returnResultString).ConfigureAwait(false);
            }
        };
    }

    public event EventHandler<System.Exception>? ExceptionOccurred;

    private void OnExceptionOccurred(System.Exception exception)
    {
        ExceptionOccurred?.Invoke(this, exception);
    }

    private static T Deserialize<T>(string json)
    {
        var method = System.Text.Json.JsonSerializer.Deserialize<T>(json);
        // A JSON null literal becomes an exception here, which the handler's catch turns into a
        // failure reply.
        if (method == null) throw new ArgumentException($"Returned null when trying to deserialize to {typeof(T)}.\n    json:\n    {json}");
        return method;
    }

    private static string Serialize<T>(T obj)
    {
        return System.Text.Json.JsonSerializer.Serialize(obj);
    }
}
