/*
 * Registers the exception-reporting service and one notifier built from the given config as
 * singletons, so the service receives that notifier through its constructor.
 */
using BELNOVIK.Switch.Airbrake.Services;
using BELNOVIK.Switch.Airbrake.Services.Interfaces;
using Microsoft.Extensions.DependencyInjection;
using Sharpbrake.Client;

namespace BELNOVIK.Switch.Airbrake.Extensions
{
    public static class ServiceCollectionExtensions
    {
        public static IServiceCollection AddAirbrakeService(this IServiceCollection serviceCollection, AirbrakeConfig airbrakeConfig)
        {
            var airbrakeNotifier = new AirbrakeNotifier(airbrakeConfig, null);

            serviceCollection.AddSingleton<IAirbrakeService, AirbrakeService>();

            // Because an instance is registered, the container hands out this exact notifier and
            // never constructs its own.
            serviceCollection.AddSingleton(airbrakeNotifier);

            return serviceCollection;
        }
    }
}
