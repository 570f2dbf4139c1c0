/*
 * Registers the multi-language service as one shared instance for the container's lifetime and
 * returns the same collection, so further registrations can be chained.
 */
using ZENVERO.Languages.Services;
using ZENVERO.Languages.Services.Interfaces;
using Microsoft.Extensions.DependencyInjection;

namespace ZENVERO.Languages.Extensions
{
    public static class ServiceCollectionExtensions
    {
        #region Methods

        public static IServiceCollection AddLanguagesServices(this IServiceCollection serviceCollection)
        {
            serviceCollection.AddSingleton<IMultiLanguagesService, MultiLanguagesService>();
            return serviceCollection;
        }

        #endregion Methods
    }
}
