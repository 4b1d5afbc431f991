/*
 * Builds one Serilog logger and registers it as a singleton, so every consumer resolved from the
 * container writes to the same file. AddLogger gets the path from GetFilePath and then sets up
 * verbose logging with demystified exception traces.
 */
using Bridge.Logging;
using Microsoft.Extensions.DependencyInjection;
using Serilog;

namespace Bridge.Configuration;

internal static class LoggerConfig
{
    public static IServiceCollection AddLogger(this IServiceCollection services)
    {
        string filePath = GetFilePath();
        // Verbose lets every level through. Each file is capped at 1024*1024*1024 bytes (1 GiB),
        // files roll daily, and only the 7 newest are kept.
        ILogger logger = new LoggerConfiguration().MinimumLevel
                                                  .Verbose()
                                                  .Enrich
                                                  .WithExceptionDemystifier()
                                                  .WriteTo
                                                  .File(path: filePath,
                                                        outputTemplate: "{Timestamp:yyyy-MM-dd HH:mm:ss.fff zzz} [{Level:u3}] {Message:lj}{NewLine}{Exception}",
                                                        fileSizeLimitBytes: 1024L * 1024L * 1024L,
                                                        rollingInterval: RollingInterval.Day,
                                                        retainedFileCountLimit: 7)
                                                  .CreateLogger();
        return services.AddSingleton(logger);
    }

    private static string GetFilePath()
    {
        // Daily rolling inserts the date before the extension, so "cli-.log" becomes cli- followed
        // by that day's date, under roaming application data.
        return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), @"Hybrid-SaaS\logs", "cli-.log");
    }
}
