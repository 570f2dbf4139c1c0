/*
 * Registers the Acad business-logic services with Microsoft dependency injection, as an extension
 * on IServiceCollection. It returns the same collection so calls can be chained. Most services are
 * transient, so each resolution creates a new instance. IZoneColorService and IZoningService are
 * singletons shared across the container.
 */
using ZENVERO.Acad.BusinessLogic.Services;
using ZENVERO.Acad.BusinessLogic.Services.Interfaces;
using Microsoft.Extensions.DependencyInjection;

namespace ZENVERO.Acad.BusinessLogic.Extensions;

public static class ServiceCollectionExtensions
{
    public static IServiceCollection AddAcadServices(this IServiceCollection serviceCollection)
    {
        serviceCollection.AddTransient<IImportClassiqService, ImportClassiqService>();
        serviceCollection.AddTransient<IImportRevitService, ImportRevitService>();
        serviceCollection.AddTransient<ILayoutService, LayoutService>();
        serviceCollection.AddTransient<IPlotService, PlotService>();
        // A singleton is created once per container and reused by every resolution, so any state
        // it holds persists across calls.
        serviceCollection.AddSingleton<IZoneColorService, ZoneColorService>();
        serviceCollection.AddTransient<IZoneService, ZoneService>();
        serviceCollection.AddSingleton<IZoningService, ZoningService>();
        serviceCollection.AddTransient<ISectorService, SectorService>();
        serviceCollection.AddTransient<IDrawingDisplayService, DrawingDisplayService>();
        serviceCollection.AddTransient<IDrawingService, DrawingService>();
        serviceCollection.AddTransient<ITextService, TextService>();
        serviceCollection.AddTransient<IRibbonService, RibbonService>();
        serviceCollection.AddTransient<IPolylineService, PolylineService>();
        serviceCollection.AddTransient<IExternalReferenceService, ExternalReferenceService>();
        serviceCollection.AddTransient<IEventService, EventService>();
        serviceCollection.AddTransient<IDrawingColorService, DrawingColorService>();
        // Adding another registration for the same interface would not replace this one. Resolving
        // a single service then yields the last registration.
        serviceCollection.AddTransient<IDrawingCleanService, DrawingCleanService>();

        return serviceCollection;
    }
}
