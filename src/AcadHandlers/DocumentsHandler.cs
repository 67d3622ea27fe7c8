/*
 * Watches the host's open drawings: once started, each drawing that closes is reported to the
 * desktop client as FileClosedInCad with its file name and this process's id. A failed report is
 * only logged.
 */
using System.Diagnostics;
using Autodesk.AutoCAD.ApplicationServices;
using Alrato.DiG.CAD.Main.Services;
using Alrato.DiG.Core.Messages;
using Serilog;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace Alrato.DiG.CAD.Main.AcadHandlers;

public class DocumentsHandler(DesktopActionServiceClient desktopActionServiceClient, ILogger? logger)
{
    public void Start()
    {
        Application.DocumentManager.DocumentDestroyed += DocumentDestroyedHandler;
    }

    private async void DocumentDestroyedHandler(object sender, DocumentDestroyedEventArgs e)
    {
        try
        {
            await desktopActionServiceClient.FileClosedInCad(new CadFileClosedMessage
            {
                File = e.FileName,
                ProcessId = Process.GetCurrentProcess().Id,
            }).ConfigureAwait(false);
        }
        catch (Exception ex)
        {
            logger?.Error("通知客户端图纸关闭失败: {@Exception}", ex);
        }
    }
}
