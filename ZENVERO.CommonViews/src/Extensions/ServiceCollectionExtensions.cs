/*
 * Registers the view models of the common dialogs with the dependency injection container and
 * returns the same collection so registration calls can be chained. ProjectManagerViewModel is the
 * singleton here, and its constructor adds a handler to a static choice event. As a result, the
 * container attaches that handler once for its lifetime.
 */
using ZENVERO.CommonViews.ViewModels;
using ZENVERO.CommonViews.ViewModels.Authentication;
using ZENVERO.CommonViews.ViewModels.PlansAndFolders;
using ZENVERO.CommonViews.ViewModels.Generic;
using ZENVERO.Languages.Services.Interfaces;
using ZENVERO.BusinessLogic.Services.Interfaces;
using ZENVERO.BusinessLogic.Utils.Services.Belnovik.Interfaces;
using ZENVERO.Utils.Helper;
using ZENVERO.Utils.ViewModels;
using Microsoft.Extensions.DependencyInjection;
using System;
using Environment = ZENVERO.Models.Models.Enums.Environment;
using IWindowManager = Caliburn.Micro.IWindowManager;

namespace ZENVERO.CommonViews.Extensions
{
    public static class ServiceCollectionExtensions
    {
        /// <summary>
        /// Registers the shared dialogs. Almost all are transient, so each resolve gives a fresh
        /// dialog with no leftover state.
        /// </summary>
        public static IServiceCollection AddBelnovikCommonViews(this IServiceCollection serviceCollection)
        {
            serviceCollection.AddTransient<AboutViewModel>();
            serviceCollection.AddTransient<AuthenticateViewModel>();
            serviceCollection.AddTransient<LogoutViewModel>();
            // A new instance per resolve; ProjectManagerViewModel fetches one in its constructor
            // and reuses it for its whole lifetime.
            serviceCollection.AddTransient<OrganizationChoiceViewModel>();
            serviceCollection.AddTransient<AddLocationViewModel>();
            // The project manager is a singleton, so every resolve shares one instance and its
            // state for the container's lifetime.
            serviceCollection.AddSingleton<ProjectManagerViewModel>();
            serviceCollection.AddTransient<GetTextViewModel>();
            serviceCollection.AddTransient<AddSourceFilesViewModel>();
            serviceCollection.AddTransient<DeleteViewModel>();
            serviceCollection.AddTransient<MoveToViewModel>();
            serviceCollection.AddTransient<RefreshWarningViewModel>();
            // Because the view model is transient, each forbidden-project warning that
            // ThenChangeProject builds gets a new instance before it sets the title, message and
            // cancel flag.
            serviceCollection.AddTransient<AvertViewModel>();
            serviceCollection.AddTransient<RefreshFolderWarningViewModel>();
            serviceCollection.AddTransient<AddProjectPlanViewModel>();
            serviceCollection.AddTransient<NewUpdateViewModel>();
            // Each GetSelectedWorkspaces call fetches a new picker, and the choices persist on the
            // organisation's Workspace objects through their Selected flags.
            serviceCollection.AddTransient<ChoiceWorkspacesViewModel>();
            serviceCollection.AddTransient<ErrorViewModel>();
            serviceCollection.AddTransient<ModuleChoiceViewModel>();
            serviceCollection.AddTransient<CustomActionMessage>();
            return serviceCollection;
        }
    }
}
