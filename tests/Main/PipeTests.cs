// The plug-in's pipe link against the desktop stand-in: CadStarted on connect, IsHealth and a bad
// request answered by CadActionService, the workspace through DesktopWeaker; a missing or bad reply
// to the workspace request fails that call and leaves the client usable.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using System.Threading.Tasks;
using Alrato.DiG.CAD.Main.Services;
using Alrato.DiG.Desktop;
using H.IpcGenerators;
using H.Pipes;
using Xunit;

namespace Alrato.DiG.Tests.Main;

/// <summary>
/// DesktopStandIn listens on a fixed pipe name, so tests using it run one at a time in the
/// "Desktop" collection.
/// </summary>
[Collection("Desktop")]
public sealed class PipeTests
{
    [Fact]
    public async Task PipeLink_StartsAnswersAndFetchesTheWorkspace()
    {
        // Captures what the desktop prints, which is used to wait for the CadStarted message.
        var printed = new StringWriter();
        using var desktop = new DesktopStandIn(output: printed);
        desktop.Start();
        var client = new DesktopActionServiceClient();
        using var communicator = new CadPipeCommunicator(client);
        // CadActionService answers the calls the desktop makes to CAD over the same link.
        communicator.Start(new CadActionService(null), client);

        // Waits up to 100 × 50 ms = 5 s for CadStarted, then checks that the message carried this
        // process id.
        for (var i = 0; i < 100 && !printed.ToString().Contains("CadStarted"); i++) await Task.Delay(50);
        Assert.Contains($"\"ProcessId\":{Environment.ProcessId}", printed.ToString());

        // IsHealth is expected to return the CAD process id as its result.
        var health = JsonSerializer.Deserialize<ReturnMethodResultRequest<int>>((await desktop.CallCadAsync("IsHealth"))!)!;
        Assert.Equal(Environment.ProcessId, health.Result);

        // A second client on the CAD pipe sends the JSON literal null; the service answers with
        // Success false.
        await using var probe = new PipeClient<string>(DesktopStandIn.CadPipeName);
        var reply = new TaskCompletionSource<string>();
        // TrySetResult keeps the first reply and ignores any later ones.
        probe.MessageReceived += (_, e) => reply.TrySetResult(e.Message);
        await probe.ConnectAsync();
        await probe.WriteAsync("null");
        Assert.False(JsonSerializer.Deserialize<ReturnMethodResultRequest>(await reply.Task.WaitAsync(TimeSpan.FromSeconds(5)))!.Success);

        // DesktopWeaker fetches the workspace through the running communicator and client.
        var workspace = await new DesktopWeaker(communicator, client).GetWorkspace();
        Assert.Equal(desktop.Workspace.LocalDirectory, workspace!.LocalDirectory);
        Assert.Equal(desktop.Workspace.ApiBaseUrl, workspace.ApiBaseUrl);
    }

    [Fact]
    public async Task GetActiveWorkspace_MissingOrBadReply_FailsAndFreesTheClient()
    {
        // Replies are used in order: none (timeout), "not json" (parse error), then a valid result
        // of "ws".
        var replies = new Queue<string?>(new[] { null, "not json", JsonSerializer.Serialize(ReturnMethodResultFactory.Create("ws")) });
        // A private server with a unique name avoids clashing with DesktopStandIn's pipe.
        await using var desktop = new PipeServer<string>("Alrato.DiG.Tests." + Guid.NewGuid().ToString("N"));
        desktop.MessageReceived += async (_, e) =>
        {
            var reply = replies.Dequeue();
            // A null entry sends nothing, so the first request goes unanswered.
            if (reply != null) await e.Connection.WriteAsync(reply);
        };
        await desktop.StartAsync();
        await using var pipe = new PipeClient<string>(desktop.PipeName);
        await pipe.ConnectAsync();
        var client = new DesktopActionServiceClient();
        client.Initialize(pipe);

        // The timeout comes from the client itself; the 20 s WaitAsync only caps how long the test
        // can hang.
        await Assert.ThrowsAsync<TimeoutException>(() => client.GetActiveWorkspace()).WaitAsync(TimeSpan.FromSeconds(20));
        // ThrowsAny accepts types derived from JsonException.
        await Assert.ThrowsAnyAsync<JsonException>(() => client.GetActiveWorkspace()).WaitAsync(TimeSpan.FromSeconds(2));
        // The third call succeeds, showing the two earlier failures left the client usable.
        Assert.Equal("ws", await client.GetActiveWorkspace());
    }
}
