/*
 * Lets a Serilog configuration add the exception demystifier with a WithExceptionDemystifier call
 * under Enrich.
 */
using Serilog;
using Serilog.Configuration;

namespace Bridge.Logging;

internal static class LoggerEnrichmentConfigurationExtensions
{
    public static LoggerConfiguration WithExceptionDemystifier(this LoggerEnrichmentConfiguration enrichmentConfiguration)
    {
        return enrichmentConfiguration.With<ExceptionDemystifierEnricher>();
    }
}
