/*
 * Base class for the plug-in's commands. It offers the app's service container, main-thread checks
 * and error reporting. Its pre-check wakes the desktop client and requires the active drawing to
 * be a saved file inside the client's workspace folder. It then points both API clients at that
 * workspace's base URL and token. Commands call PreCheck before their work and stop when it
 * returns false. Check failures are raised as NotSupportedException and reported through
 * ProcessCommandExeception.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Microsoft.Extensions.DependencyInjection;
using Serilog;
using Alrato.DiG.CAD.Main.Services;
using Alrato.DiG.OcpApi;

namespace Alrato.DiG.CAD.Main.Cmds.Base;

/// <summary>
/// 命令基类
/// </summary>
public abstract class FsCommand : IFsCommand
{
    public abstract string CommandName { get; }

    public abstract void Run();

    /// <summary>
    /// 根服务
    /// </summary>
    public IServiceProvider Services => TheMainApp.ServiceProvider;

    /// <summary>
    /// 唤醒客户端，检查当前图纸是否位于客户端工作区，并注册接口地址与令牌
    /// </summary>
    /// <param name="logger">日志</param>
    /// <returns>是否通过检查</returns>
    protected async Task<bool> PreCheckAsync(ILogger? logger = null)
    {
        var weaker = Services.GetRequiredService<DesktopWeaker>();
        try
        {
            // ConfigureAwait(false) means the code after this await may continue on a thread-pool
            // thread when the call does not finish synchronously.
            var (result, workSpace) = await weaker.TryWeakGetWorkSpace(true).ConfigureAwait(false);
            if (!result)
            {
                Log.Error("无法唤醒客户端，请检查是否安装客户端或者联系管理员! {@CommandName}", CommandName);
                // ThrowNotSupported always throws, so this path ends in the catch below with
                // false.
                ThrowNotSupported("无法唤醒客户端，请联系管理员!");
                return false;
            }

            var doc = Application.DocumentManager.MdiActiveDocument;
            if (doc == null)
            {
                ThrowNotSupported("没发现打开的文档！");
            }

            // A drawing with no file on disk at its name fails here.
            if (!File.Exists(doc.Name))
            {
                ThrowNotSupported(doc.Name + " 未保存，请使用一个ocp预算或者详图项目！");
            }

            // Case-insensitive prefix test: the drawing's full path must lie inside the workspace's
            // local directory, not in a sibling folder whose name merely begins the same way.
            if (!doc.Name.StartsWith(Path.TrimEndingDirectorySeparator(workSpace.LocalDirectory) + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase))
            {
                ThrowNotSupported("当前打开的项目不是客户端配置的工作区，请检查！");
            }

            // Both clients get the same base URL and token; this runs only after every check above
            // has passed.
            Services.GetRequiredService<IOcpApiClient>().RegisterBaseUrl(workSpace.ApiBaseUrl).RegisterToken(workSpace.Token);
            Services.GetRequiredService<IOcpCADApiClient>().RegisterBaseUrl(workSpace.ApiBaseUrl).RegisterToken(workSpace.Token);
        }
        catch (NotSupportedException ex)
        {
            // Only check failures are caught. They are logged if a logger was passed and are
            // always shown in a dialog. Other exceptions, such as from waking the client, reach
            // the caller.
            ProcessCommandExeception(ex, logger, true);
            return false;
        }

        return true;
    }

    /// <summary>
    /// 同步执行前置检查
    /// </summary>
    protected bool PreCheck()
    {
        // No logger is passed here, so check failures seen through PreCheck are shown but not
        // logged.
        var task = PreCheckAsync();
        // Blocks the calling thread until the check finishes; an exception the check did not
        // handle is rethrown from here.
        var result = task.GetAwaiter().GetResult();
        if (task.Exception != null) throw task.Exception;
        return result;
    }

    /// <summary>
    /// 不在主线程时抛出异常
    /// </summary>
    /// <exception cref="ThreadStateException"></exception>
    protected static void ThrowIfNotMainThread()
    {
        if (!OnMainThread())
        {
            throw new ThreadStateException("当前操作应该在主UI");
        }
    }

    /// <summary>
    /// True only when the current managed thread id equals TheMainApp.MainThreadId.
    /// </summary>
    protected static bool OnMainThread() => Thread.CurrentThread.ManagedThreadId == TheMainApp.MainThreadId;

    /// <summary>
    /// 记录并提示命令异常
    /// </summary>
    protected void ProcessCommandExeception(Exception ex, ILogger? logger = null, bool showError = true)
    {
        // With a null logger nothing is logged, but the dialog is still shown when showError is
        // set.
        logger?.Error("命令{@Command}执行发生异常{@Exception}", CommandName, ex);
        if (showError)
        {
            Utils.AcadTaskDialogUtils.ShowError(CommandName, ex);
        }
    }

    /// <summary>
    /// Raises the one exception type that PreCheckAsync catches and turns into a false result.
    /// </summary>
    internal static void ThrowNotSupported(string message)
    {
        throw new NotSupportedException(message);
    }
}
