/*
 * Polling with Polly: call a check every interval until it reports done, give up with a
 * TimeoutException carrying the caller's message after the timeout, and stop on the token.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Polly;
using Polly.Retry;
using Polly.Timeout;
using Serilog;

namespace Alrato.DiG.Infrastructure.Utils;

public static class PollyUtils
{
    /// <summary>Polls <paramref name="check"/> until it returns (true, result); returns that result.</summary>
    public static async Task<T> Poll<T>(Func<(bool done, T result)> check, string timeoutMessage, TimeSpan interval,
        TimeSpan? timeout, ILogger? logger, CancellationToken cancellationToken = default)
    {
        var builder = new ResiliencePipelineBuilder<(bool done, T result)>();
        if (timeout is { } t) builder.AddTimeout(t);
        builder.AddRetry(new RetryStrategyOptions<(bool done, T result)>
        {
            ShouldHandle = new PredicateBuilder<(bool done, T result)>().HandleResult(r => !r.done),
            Delay = interval,
            BackoffType = DelayBackoffType.Constant,
            MaxRetryAttempts = int.MaxValue,
            OnRetry = a =>
            {
                logger?.Debug("轮询第{Attempt}次未完成", a.AttemptNumber + 1);
                return default;
            },
        });
        try
        {
            var (_, result) = await builder.Build()
                .ExecuteAsync(_ => ValueTask.FromResult(check()), cancellationToken).ConfigureAwait(false);
            return result;
        }
        catch (TimeoutRejectedException e)
        {
            throw new TimeoutException(timeoutMessage, e);
        }
    }
}
