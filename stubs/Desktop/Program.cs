// Stand-in for the DiG desktop client program (it can't be had here): usage `Desktop [port] [workspace folder]`
// (or DIG_DESKTOP_PORT / DIG_DESKTOP_WORKSPACE; default port 5280, the Workspace folder beside it).
// Typed lines `IsHealth` and `Open <file>` go to the plug-in; end of input quits.
using System;
using Alrato.DiG.Desktop;

var port = args.Length > 0 ? int.Parse(args[0])
    : int.TryParse(Environment.GetEnvironmentVariable("DIG_DESKTOP_PORT"), out var p) ? p : 5280;
using var desktop = new DesktopStandIn(args.Length > 1 ? args[1] : Environment.GetEnvironmentVariable("DIG_DESKTOP_WORKSPACE"));
desktop.Start(port);
Console.WriteLine($"工作区 {desktop.Workspace.LocalDirectory}，OCP {desktop.Workspace.ApiBaseUrl}；输入 IsHealth 或 Open <文件>。");
while (Console.ReadLine() is { } line)
{
    if (string.IsNullOrWhiteSpace(line)) continue;
    try
    {
        Console.WriteLine(await desktop.CallCadAsync(line) ?? "(无回复)");
    }
    catch (Exception e)
    {
        Console.WriteLine("错误: " + e.Message);
    }
}
