/*
 * Serilog sink that reports to Sentry (in place of Sentry.Serilog, which is not served here).
 * It initializes the SDK when InitializeSdk is set and closes it when the logger is disposed.
 * Each log event at or above MinimumEventLevel is captured as a Sentry event, and each at or
 * above MinimumBreadcrumbLevel is then kept as a breadcrumb for the events that follow.
 */
using System.IO;
using Sentry;
using Serilog;
using Serilog.Configuration;
using Serilog.Core;
using Serilog.Events;

namespace Alrato.DiG.CAD.Main.SentrySerilogSink;

public sealed class SentrySink : ILogEventSink, IDisposable
{
    private readonly SentrySerilogOptions _options;
    private readonly IDisposable? _sdk;

    public SentrySink(SentrySerilogOptions options)
    {
        _options = options;
        if (options.InitializeSdk)
            _sdk = SentrySdk.Init(options);
    }

    public void Emit(LogEvent logEvent)
    {
        string message;
        if (_options.TextFormatter is { } formatter)
        {
            using var writer = new StringWriter();
            formatter.Format(logEvent, writer);
            message = writer.ToString();
        }
        else
        {
            message = logEvent.RenderMessage(_options.FormatProvider);
        }

        var category = logEvent.Properties.TryGetValue(Constants.SourceContextPropertyName, out var context)
            ? (context as ScalarValue)?.Value?.ToString()
            : null;

        if (logEvent.Level >= _options.MinimumEventLevel)
        {
            var sentryEvent = new SentryEvent(logEvent.Exception)
            {
                Level = ToSentryLevel(logEvent.Level),
                Logger = category,
                Message = new SentryMessage { Message = logEvent.MessageTemplate.Text, Formatted = message },
            };
            foreach (var property in logEvent.Properties)
                sentryEvent.SetExtra(property.Key, property.Value.ToString());
            SentrySdk.CaptureEvent(sentryEvent);
        }

        if (logEvent.Level >= _options.MinimumBreadcrumbLevel)
        {
            SentrySdk.AddBreadcrumb(message, category, level: ToBreadcrumbLevel(logEvent.Level));
        }
    }

    private static SentryLevel ToSentryLevel(LogEventLevel level) => level switch
    {
        LogEventLevel.Fatal => SentryLevel.Fatal,
        LogEventLevel.Error => SentryLevel.Error,
        LogEventLevel.Warning => SentryLevel.Warning,
        LogEventLevel.Information => SentryLevel.Info,
        _ => SentryLevel.Debug,
    };

    private static BreadcrumbLevel ToBreadcrumbLevel(LogEventLevel level) => level switch
    {
        LogEventLevel.Fatal => BreadcrumbLevel.Fatal,
        LogEventLevel.Error => BreadcrumbLevel.Error,
        LogEventLevel.Warning => BreadcrumbLevel.Warning,
        LogEventLevel.Information => BreadcrumbLevel.Info,
        _ => BreadcrumbLevel.Debug,
    };

    public void Dispose() => _sdk?.Dispose();
}

public static class SentrySinkExtensions
{
    /// <summary>
    /// Adds the Sentry sink with the options the callback sets.
    /// </summary>
    public static LoggerConfiguration Sentry(this LoggerSinkConfiguration loggerConfiguration,
        Action<SentrySerilogOptions> configure)
    {
        var options = new SentrySerilogOptions();
        configure(options);
        return loggerConfiguration.Sink(new SentrySink(options));
    }
}
