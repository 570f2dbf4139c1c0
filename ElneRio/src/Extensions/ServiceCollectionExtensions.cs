/*
 * Registers six of the plugin's view models, including the items, tools and browser palettes, as
 * singletons, so each resolves to one shared instance. It returns the same collection so that
 * calls can be chained.
 */
using ZENVERO.BusinessLogic.Services.Interfaces;
using ZENVERO.CommonViews.ViewModels.Palettes;
using ElneRio.ViewModels;
using Microsoft.Extensions.DependencyInjection;

namespace ElneRio.Extensions
{
    public static class ServiceCollectionExtensions
    {
        public static IServiceCollection AddBelnovikViews(this IServiceCollection serviceCollection)
        {
            serviceCollection.AddSingleton<ViewModels.LayerCountViewModel>();
            serviceCollection.AddSingleton<ViewModels.BatchRenameViewModel>();
            serviceCollection.AddSingleton<ViewModels.LayerChoiceViewModel>();
            serviceCollection.AddSingleton<ViewModels.Palettes.ItemsPaletteViewModel>();
            serviceCollection.AddSingleton<ViewModels.Palettes.ToolsPaletteViewModel>();
            serviceCollection.AddSingleton<ViewModels.Palettes.BrowserPaletteViewModel>();

            return serviceCollection;
        }
    }
}
