/*
 * Sentry options extended with Serilog sink settings. By default the SDK is initialized, the
 * minimum event level is Error and the minimum breadcrumb level is Information; the formatters are
 * optional.
 */
using System;
using Serilog.Events;
using Serilog.Formatting;
using Sentry;

namespace Alrato.DiG.CAD.Main.SentrySerilogSink;

public class SentrySerilogOptions : SentryOptions
{
    public bool InitializeSdk { get; set; } = true;

    public LogEventLevel MinimumEventLevel { get; set; } = LogEventLevel.Error;

    public LogEventLevel MinimumBreadcrumbLevel { get; set; } = LogEventLevel.Information;

    public IFormatProvider? FormatProvider { get; set; }

    public ITextFormatter? TextFormatter { get; set; }
}
