using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using AutoMapper;
using Caliburn.Micro;
using ZENVERO.Acad.BusinessLogic.Extensions;
using ZENVERO.BusinessLogic.Extensions;
using ZENVERO.BusinessLogic.Services.Interfaces;
using ZENVERO.BusinessLogic.Utils.Extensions;
using ZENVERO.BusinessLogic.Utils.Helpers;
using ZENVERO.CommonViews.Extensions;
using ZENVERO.CommonViews.ViewModels.Authentication;
using ZENVERO.Languages.Extensions;
using ZENVERO.Languages.Services.Interfaces;
using ElneRio.Extensions;
using BELNOVIK.Switch.Airbrake.Extensions;
using BELNOVIK.Switch.Airbrake.Services.Interfaces;
using Hangfire;
using Hangfire.MemoryStorage;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Serilog;
using Sharpbrake.Client;
using Sharpbrake.Client.Model;

namespace ElneRio
{
    /// <summary>
    /// Caliburn.Micro bootstrapper for the plugin. It is started from its own constructor because
    /// AutoCAD, not a WPF Application, hosts it.
    /// </summary>
    public class PluginBootstrapper : BootstrapperBase
    {
        #region fields
        protected IConfiguration Configuration;
        protected readonly ConfigurationBuilder ConfigurationBuilder = new ConfigurationBuilder();
        protected readonly ServiceCollection ServiceCollection = new ServiceCollection();
        protected IMapper Mapper;
        protected ServiceProvider ServiceProvider;
        #endregion
        /// <summary>
        /// Passing false to the base means the bootstrapper does not hook a WPF Application's
        /// startup, so it has to call Initialize itself.
        /// </summary>
        public PluginBootstrapper() : base(false)
        {
            // Initialize runs Configure, which fills ServiceCollection. Build must come after it,
            // or the provider would be built from an empty collection.
            Initialize();
            Build();
        }

        public void Build()
        {
            // The IConfiguration and IMapper registrations read these fields when they are
            // resolved. They return null until BuildConfiguration and BuildMapper have run.
            BuildConfiguration();
            BuildServices();
            BuildMapper();
            BuildHangfire();
        }

        /// <summary>
        /// Jobs use in-memory storage, so queued jobs do not survive an AutoCAD restart.
        /// </summary>
        private static void BuildHangfire()
        {
            GlobalConfiguration.Configuration
                .UseMemoryStorage()
                .UseColouredConsoleLogProvider()
                .UseActivator(new JobActivator());
        }

        protected void BuildConfiguration()
        {
            Configuration = ConfigurationBuilder.Build();
        }

        public void BuildMapper()
        {
            try
            {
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
            ServiceProvider = ServiceCollection.BuildServiceProvider();
        }

        /// <summary>
        /// Called from Initialize, before Build. Anything registered after BuildServices is not
        /// seen by the provider.
        /// </summary>
        protected override void Configure()
        {
            var config = new AirbrakeConfig
            {
                ProjectId = "YOUR_AIRBRAKE_PROJECT_ID",
                ProjectKey = "YOUR_AIRBRAKE_PROJECT_KEY",
                Environment = "production",
            };
            base.Configure();
            var fileName = "zenvero";
            var tempPath = Path.Combine(FcPath.GetTempPath());
            // CreateDirectory does nothing when the folder already exists.
            Directory.CreateDirectory(tempPath);
            // With RollingInterval.Infinite there is one log file that never rolls by time.
            // 1073741824 bytes is 1024³, or 1 GiB. Once that size is reached the sink stops
            // writing, because rolling on size is not enabled.
            Log.Logger = new global::Serilog.LoggerConfiguration().Enrich.FromLogContext().WriteTo.File(Path.Combine(tempPath, $"{fileName}.log"), rollingInterval: RollingInterval.Infinite, outputTemplate: "{Timestamp:yyyy-MM-dd HH:mm:ss.fff zzz} [{Level:u3}] {Message:lj}{NewLine}{Exception}", retainedFileCountLimit: 31, fileSizeLimitBytes: 1073741824).CreateLogger();
            ServiceCollection
                .AddSingleton<IWindowManager, WindowManager>()
                .AddSingleton<IEventAggregator, EventAggregator>()
                .AddTransient<IConfiguration>(provider => Configuration)
                .AddTransient(provider => Mapper)
                .AddAcadServices()
                .AddBelnovikViews()
                .AddBelnovikCommonViews()
                .AddLanguagesServices()
                .AddUtilsServices()
                .AddBusinessLogicServices()
                .AddAirbrakeService(config);
            // Every coroutine that ends with an error gets logged, reported and shown through this
            // handler.
            Coroutine.Completed += CoroutineOnCompleted;
        }

        protected virtual void ConfigureMapper(IMapperConfigurationExpression mapperConfigurationExpression)
        {
            mapperConfigurationExpression.AddProfile<AutoMapperProfile>();
        }

        /// <summary>
        /// Because this handler is async void, an exception thrown after the await is not seen by
        /// the code that raised Completed. The message box only appears after the Airbrake
        /// notification has finished.
        /// </summary>
        private static async void CoroutineOnCompleted(object sender, ResultCompletionEventArgs args)
        {
            var multiLanguagesService = IoC.Get<IMultiLanguagesService>();

            // Only one level of InnerException is unwrapped, and the outer exception is used when
            // there is no inner one.
            var exception = args.Error?.InnerException ?? args.Error;
            if (exception != null)
            {
                var message = multiLanguagesService.GetString("AnErrorOccured") + Environment.NewLine + exception.Message;
                var airbrakeService = IoC.Get<IAirbrakeService>();
                Log.Error(exception.ToString());
                await airbrakeService.Notify(Severity.Error, exception);
                System.Windows.MessageBox.Show(message, System.String.Empty, MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        protected override IEnumerable<object> GetAllInstances(Type service)
        {
            return ServiceProvider.GetServices(service);
        }

        /// <summary>
        /// The key is ignored, so services resolve by type only. An unregistered type gives null.
        /// </summary>
        protected override object GetInstance(Type service, string key)
        {
            return ServiceProvider.GetService(service);
        }

        /// <summary>
        /// These assemblies are added so Caliburn can locate views and view models in this plugin
        /// and in CommonViews.
        /// </summary>
        protected override IEnumerable<Assembly> SelectAssemblies()
        {
            var assemblies = base.SelectAssemblies().ToList();
            assemblies.Add(Assembly.GetExecutingAssembly());
            assemblies.Add(typeof(AuthenticateViewModel).GetTypeInfo().Assembly);
            return assemblies;
        }
    }

    /// <summary>
    /// Hangfire activator. Every job type resolves to the same IFC1Logger from the IoC container.
    /// </summary>
    public class JobActivator : Hangfire.JobActivator
    {
        public override object ActivateJob(Type type)
        {
            return IoC.Get<IFC1Logger>();
        }
    }
}
