/*
 * Sets up a Caliburn.Micro application on a Microsoft DI container, with Serilog file logging,
 * Airbrake error reporting, AutoMapper and in-memory Hangfire. The constructor calls Initialize,
 * which runs Configure to fill ServiceCollection, and then Build turns the collection and builder
 * into the provider, configuration and mapper. Caliburn's IoC lookups go to ServiceProvider, so
 * they work only once Build has run. Coroutine failures are logged, sent to Airbrake and shown to
 * the user.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;
using AutoMapper;
using Caliburn.Micro;
using ZENVERO.Acad.BusinessLogic.Extensions;
using ZENVERO.BusinessLogic.Extensions;
using ZENVERO.BusinessLogic.Utils.Extensions;
using ZENVERO.Languages.Extensions;
using BELNOVIK.Switch.Airbrake.Extensions;
using ZENVERO.BusinessLogic.Utils.Helpers;
using ZENVERO.CommonViews.Extensions;
using ZENVERO.CommonViews.ViewModels.Authentication;
using ZENVERO.Languages.Services.Interfaces;
using ZENVERO.Utils.Helper;
using ElneRio.Extensions;
using Hangfire;
using Hangfire.MemoryStorage;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Sharpbrake.Client;
using Sharpbrake.Client.Model;
using Serilog;
using System.IO;
using BELNOVIK.Switch.Airbrake.Services.Interfaces;

namespace ElneRio;

public class PluginBootstrapper : BootstrapperBase
{
    /// <summary>
    /// These three stay null until Build assigns them; the factories registered in Configure read
    /// them only when a service is resolved.
    /// </summary>
    protected IConfiguration Configuration;
    protected IMapper Mapper;
    protected ServiceProvider ServiceProvider;
    protected readonly ConfigurationBuilder ConfigurationBuilder = new ConfigurationBuilder();
    protected readonly ServiceCollection ServiceCollection = new ServiceCollection();

    /// <summary>
    /// Passing false keeps Caliburn from hooking into Application events; Initialize must come
    /// first so Configure fills ServiceCollection before Build reads it.
    /// </summary>
    public PluginBootstrapper() : base(false)
    {
        Initialize();
        Build();
    }

    /// <summary>
    /// The mapper and Hangfire are built after the provider; this works because the Mapper
    /// registration reads the field only when the service is resolved.
    /// </summary>
    public void Build()
    {
        BuildConfiguration();
        BuildServices();
        BuildMapper();
        BuildHangfire();
    }

    private static void BuildHangfire()
    {
        GlobalConfiguration.Configuration.UseMemoryStorage();
        GlobalConfiguration.Configuration.UseColouredConsoleLogProvider();
        // Each job Hangfire runs is created by JobActivator, which returns the IFC1Logger whatever
        // job type is asked for.
        GlobalConfiguration.Configuration.UseActivator(new JobActivator());
    }

    protected void BuildConfiguration()
    {
        // Only sources added to ConfigurationBuilder before this call are included, and this class
        // adds none.
        Configuration = ConfigurationBuilder.Build();
    }

    public void BuildMapper()
    {
        try
        {
            // ConfigureMapper is virtual, so subclasses decide which profiles go into the mapper.
            var config = new MapperConfiguration(ConfigureMapper);
            Mapper = config.CreateMapper();
        }
        catch (Exception)
        {
            throw;
        }
    }

    protected void BuildServices()
    {
        // Registrations added to ServiceCollection after this call never reach the provider.
        ServiceProvider = ServiceCollection.BuildServiceProvider();
    }

    protected override void Configure()
    {
        var config = new AirbrakeConfig
        {
            ProjectId = "<AIRBRAKE_PROJECT_ID>",
            ProjectKey = "<AIRBRAKE_PROJECT_KEY>",
            Environment = "production"
        };

        base.Configure();

        var applicationNameLogFile = "zenvero";
        var fullPath = Path.Combine(FcPath.GetTempPath());

        // Does nothing if the directory already exists, so starting again is fine.
        Directory.CreateDirectory(fullPath);
        Log.Logger = new LoggerConfiguration()
            .Enrich.FromLogContext()
            .WriteTo.File(
                Path.Combine(fullPath, applicationNameLogFile + ".log"),
                outputTemplate: "{Timestamp:yyyy-MM-dd HH:mm:ss.fff zzz} [{Level:u3}] {Message:lj}{NewLine}{Exception}",
                fileSizeLimitBytes: 1024L * 1024 * 1024,
                retainedFileCountLimit: 31
            )
            .CreateLogger();
        
        ServiceCollection
            .AddSingleton<IWindowManager, WindowManager>()
            .AddSingleton<IEventAggregator, EventAggregator>()
            .AddTransient(_ => Configuration)
            .AddTransient(_ => Mapper)
            .AddAcadServices()
            .AddBelnovikViews()
            .AddBelnovikCommonViews()
            .AddLanguagesServices()
            .AddUtilsServices()
            .AddBusinessLogicServices()
            .AddAirbrakeService(config);

        // The handler runs for every coroutine but acts only when one ends with an error.
        Coroutine.Completed += CoroutineOnCompleted;

        // The views' actions are CustomActionMessages, which report the errors they raise.
        Parser.InterpretMessageText = (target, methodName) =>
        {
            // Each action gets a new message from the container, so MethodName is set on its own
            // instance.
            var message = IoC.Get<CustomActionMessage>();
            message.MethodName = methodName;
            return message;
        };
    }

    protected virtual void ConfigureMapper(IMapperConfigurationExpression mapperConfigurationExpression)
    {
        mapperConfigurationExpression.AddProfile<AutoMapperProfile>();
    }

    private static async void CoroutineOnCompleted(object sender, ResultCompletionEventArgs args)
    {
        var multiLanguagesService = IoC.Get<IMultiLanguagesService>();

        // One wrapper level is removed, so the message shows the inner cause when there is one.
        var exception = args.Error?.InnerException ?? args.Error;

        if (exception != null)
        {
            var msg = multiLanguagesService.GetString("AnErrorOccured") + Environment.NewLine + exception.Message;

            var _airbrakeService = IoC.Get<IAirbrakeService>();
            Log.Error(exception.ToString());
            // The message box appears only after the Airbrake notification has finished; the error
            // is logged first.
            await _airbrakeService.Notify(Severity.Error, exception);

            MessageBox.Show(msg, string.Empty, MessageBoxButton.OK, MessageBoxImage.Error);
        }
    }

    protected override IEnumerable<object> GetAllInstances(Type service)
    {
        return ServiceProvider.GetServices(service);
    }

    protected override object GetInstance(Type service, string key)
    {
        // The key is ignored, so lookups work by type only.
        return ServiceProvider.GetService(service);
    }

    protected override IEnumerable<Assembly> SelectAssemblies()
    {
        var assemblies = base.SelectAssemblies().ToList();
        // Added so Caliburn also finds views and view models in this assembly and in the one
        // holding AuthenticateViewModel.
        assemblies.Add(Assembly.GetExecutingAssembly());
        assemblies.Add(typeof(AuthenticateViewModel).GetTypeInfo().Assembly);

        return assemblies;
    }
}
