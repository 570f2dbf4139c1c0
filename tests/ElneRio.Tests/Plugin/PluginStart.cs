using System.Reflection;
using AutoMapper;
using BELNOVIK.Switch.Airbrake.Extensions;
using Caliburn.Micro;
using ElneRio.Extensions;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Sharpbrake.Client;
using ZENVERO.Acad.BusinessLogic.Extensions;
using ZENVERO.BusinessLogic.Extensions;
using ZENVERO.BusinessLogic.Utils.Extensions;
using ZENVERO.BusinessLogic.Utils.Helpers;
using ZENVERO.CommonViews.ViewModels;
using ZENVERO.CommonViews.ViewModels.Authentication;
using ZENVERO.CommonViews.ViewModels.Generic;
using ZENVERO.CommonViews.ViewModels.PlansAndFolders;
using ZENVERO.Languages.Extensions;
using ZENVERO.Utils.Helper;
using ElneRio.ViewModels.Palettes;
using ZENVERO.Models.Models;
using ZENVERO.BusinessLogic.Services.Interfaces;
using ZENVERO.BusinessLogic.Utils.Models.Belnovik;
using ZENVERO.BusinessLogic.Utils.Services.Belnovik.Interfaces;
using ZENVERO.Languages.Services.Interfaces;

namespace ElneRio.Tests.Plugin;

/// <summary>
/// The plug-in's container. `new PluginBootstrapper()` can't run here: its Configure calls ZENVERO.CommonViews'
/// AddBelnovikCommonViews, whose ProjectManagerViewModel holds a WPF type (ICollectionView) and does
/// not load without the Windows Desktop runtime, so neither method compiles. Start registers what
/// Configure registers, in its order, with AddBelnovikCommonViews's other dialogs registered as it
/// registers them, builds the provider and the mapper as Build does, runs the bootstrapper's own
/// Hangfire set-up, and joins Caliburn's IoC to the provider as BootstrapperBase.Initialize does;
/// then sets the settings, logger and language as Plugin.Initialize does.
/// </summary>
internal static class PluginStart
{
    public static ServiceProvider Start(string backendUrl = null)
    {
        IMapper mapper = null;
        var provider = new ServiceCollection()
            .AddSingleton<IWindowManager, WindowManager>()
            .AddSingleton<IEventAggregator, EventAggregator>()
            .AddTransient<IConfiguration>(_ => new ConfigurationBuilder().Build())
            .AddTransient(_ => mapper)
            .AddAcadServices()
            .AddBelnovikViews()
            .AddTransient<AboutViewModel>()
            .AddTransient<AuthenticateViewModel>()
            .AddTransient<LogoutViewModel>()
            .AddTransient<OrganizationChoiceViewModel>()
            .AddTransient<AddLocationViewModel>()
            .AddTransient<GetTextViewModel>()
            .AddTransient<AddSourceFilesViewModel>()
            .AddTransient<DeleteViewModel>()
            .AddTransient<MoveToViewModel>()
            .AddTransient<RefreshWarningViewModel>()
            .AddTransient<AvertViewModel>()
            .AddTransient<RefreshFolderWarningViewModel>()
            .AddTransient<AddProjectPlanViewModel>()
            .AddTransient<NewUpdateViewModel>()
            .AddTransient<ChoiceWorkspacesViewModel>()
            .AddTransient<ErrorViewModel>()
            .AddTransient<ModuleChoiceViewModel>()
            .AddTransient<CustomActionMessage>()
            .AddLanguagesServices()
            .AddUtilsServices()
            .AddBusinessLogicServices()
            .AddAirbrakeService(new AirbrakeConfig())
            .BuildServiceProvider();
        mapper = new MapperConfiguration(e => e.AddProfile<AutoMapperProfile>()).CreateMapper();
        typeof(PluginBootstrapper).GetMethod("BuildHangfire", BindingFlags.NonPublic | BindingFlags.Static)!.Invoke(null, null);
        IoC.GetInstance = (service, key) => provider.GetService(service);
        IoC.GetAllInstances = service => provider.GetServices(service);

        var settings = IoC.Get<ISettingsService>();
        settings.SetVersion(new Version(1, 0, 0));
        settings.SetSoftware(Software.Belnovik);
        IoC.Get<IFC1Logger>().Initialize("tests");
        IoC.Get<IMultiLanguagesService>().SetLanguage("en-US");
        if (backendUrl != null)
            settings.SetBackendUrl(backendUrl);
        return provider;
    }

    /// <summary>
    /// A location of the project tree, as the project service links it to its folder.
    /// </summary>
    public static T In<T>(Folder parent, T location) where T : Localisation
    {
        location.Parent = parent;
        parent.Locations.Add(location);
        return location;
    }

    /// <summary>
    /// The user's side of the dialogs: each dialog the plug-in opens, or that opens itself through
    /// ViewModelBase.Show, is answered by the given function, in place of the window the user
    /// would answer.
    /// </summary>
    public static IDisposable Answer(Func<object, bool?> user)
    {
        var getInstance = IoC.GetInstance;
        var windowManager = new UserWindowManager(user);
        var services = (IServiceProvider)getInstance(typeof(IServiceProvider), null);
        IoC.GetInstance = (type, key) => type == typeof(IWindowManager) ? windowManager
            : typeof(ZENVERO.Utils.ViewModels.ViewModelBase).IsAssignableFrom(type) ? ActivatorUtilities.CreateInstance(services, type, windowManager)
            : getInstance(type, key);
        return new Restore(() => IoC.GetInstance = getInstance);
    }

    /// <summary>
    /// Project.InstanceChangedEvent is static: a browser palette left subscribed would reload with
    /// this test's services when a later test opens a project.
    /// </summary>
    public static void Detach(BrowserPaletteViewModel palette) =>
        Project.InstanceChangedEvent -= (EventHandler)Delegate.CreateDelegate(typeof(EventHandler), palette, "CurrentProjectChanged");

    private sealed class UserWindowManager(Func<object, bool?> user) : IWindowManager
    {
        public Task<bool?> ShowDialogAsync(object rootModel, object context = null, IDictionary<string, object> settings = null) =>
            Task.FromResult(user(rootModel));

        public Task ShowWindowAsync(object rootModel, object context = null, IDictionary<string, object> settings = null) =>
            Task.FromResult(user(rootModel));
    }

    private sealed class Restore(Action restore) : IDisposable
    {
        public void Dispose() => restore();
    }
}
