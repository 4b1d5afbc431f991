using System.Diagnostics;
using Serilog.Core;
using Serilog.Events;

namespace Bridge.Logging;

/// <summary>
/// Rewrites the stack trace of each logged exception into its demystified form, so async and
/// lambda frames read as the source does.
/// </summary>
internal sealed class ExceptionDemystifierEnricher : ILogEventEnricher
{
    public void Enrich(LogEvent logEvent, ILogEventPropertyFactory propertyFactory)
    {
        logEvent.Exception?.Demystify();
    }
}
