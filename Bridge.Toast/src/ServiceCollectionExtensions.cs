/*
 * Registers the notifier and its toast manager as transient services, so each resolution gets new
 * instances.
 */
using Microsoft.Extensions.DependencyInjection;

namespace Bridge.Toast;

public static class ServiceCollectionExtensions
{
    public static IServiceCollection SetupToast(this IServiceCollection services)
    {
        return services
            .AddTransient<INotifier, Notifier>()
            .AddTransient<IToastNotificationManager, CustomToastNotificationManager>();
    }
}
