/*
 * Registers the utility services with the dependency injection container, returning the same
 * collection so registration calls can be chained.
 */
using ZENVERO.BusinessLogic.Utils.Services.Belnovik;
using ZENVERO.BusinessLogic.Utils.Services.Belnovik.Interfaces;
using ZENVERO.BusinessLogic.Utils.Services.Wellalia;
using ZENVERO.BusinessLogic.Utils.Services.Wellalia.Interfaces;
using Microsoft.Extensions.DependencyInjection;

namespace ZENVERO.BusinessLogic.Utils.Extensions
{
    public static class ServiceCollectionExtensions
    {
        public static IServiceCollection AddUtilsServices(this IServiceCollection serviceCollection)
        {
            // A singleton, so every consumer shares one settings instance and sees values set
            // through its setters.
            serviceCollection.AddSingleton<ISettingsService, SettingsService>();
            serviceCollection.AddTransient<ISoftwareVersionService, SoftwareVersionService>();
            return serviceCollection;
        }
    }
}
