/*
 * Registers the business-logic services with the dependency-injection container and returns the
 * same collection so calls can be chained. Transient services get a new instance each time they
 * are resolved. Singletons, including the logger, context, user and workspace services, are
 * created once and shared. Registrations are resolved lazily, so their order here does not affect
 * dependencies between them.
 */
using System.Diagnostics.CodeAnalysis;
using ZENVERO.BusinessLogic.Services;
using ZENVERO.BusinessLogic.Services.Interfaces;
using Microsoft.Extensions.DependencyInjection;

namespace ZENVERO.BusinessLogic.Extensions
{
  [ExcludeFromCodeCoverage]
  public static class ServiceCollectionExtensions
  {
    public static IServiceCollection AddBusinessLogicServices(this IServiceCollection serviceCollection)
    {
      serviceCollection.AddTransient<ICommonObsService, CommonObsService>();
      serviceCollection.AddTransient<ITradeService, TradeService>();
      serviceCollection.AddTransient<IObservationsStatusService, ObservationsStatusService>();
      // Every service that takes IFC1Logger receives this same instance, including transient ones
      // such as TradeService.
      serviceCollection.AddSingleton<IFC1Logger, FC1Logger>();
      serviceCollection.AddSingleton<IPhaseService, PhaseService>();
      serviceCollection.AddSingleton<IModulesService, ModulesService>();
      serviceCollection.AddSingleton<IWorkspaceService, WorkspaceService>();
      serviceCollection.AddTransient<IFcDocumentService, FcDocumentService>();
      // A singleton that depends on IReadDataFromMicroServices, such as UserService or
      // WorkspaceService, receives one instance when it is built and keeps it.
      serviceCollection.AddTransient<IReadDataFromMicroServices, ReadDataFromMicroServices>();
      serviceCollection.AddTransient<IFormInstanceService, FormInstanceService>();
      serviceCollection.AddTransient<IObservationService, ObservationService>();
      serviceCollection.AddTransient<ILayerService, LayerService>();
      serviceCollection.AddTransient<IFolderService, FolderService>();
      serviceCollection.AddTransient<IPlanService, PlanService>();
      serviceCollection.AddSingleton<IContextService, ContextService>();
      serviceCollection.AddSingleton<IMediaService, MediaService>();
      serviceCollection.AddSingleton<IProjectService, ProjectService>();
      serviceCollection.AddSingleton<IOrganizationService, OrganizationService>();
      serviceCollection.AddSingleton<IUserService, UserService>();
      serviceCollection.AddSingleton<ILoginService, LoginService>();
      serviceCollection.AddSingleton<IPluginContextService, PluginContextService>();
      return serviceCollection;
    }
  }
}
