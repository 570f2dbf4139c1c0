/*
 * Checks the plug-in's container and its background job set-up once PluginStart.Start has
 * registered the services and pointed Caliburn's IoC at the provider. The first test resolves
 * every type that the plug-in, its commands and its dialogs request, then checks that a browser
 * palette comes back as one shared instance. The second test schedules the log upload, reads it
 * back through a storage connection and removes it again. Each test calls Start itself, because
 * every later call reads the static IoC and job storage that Start fills.
 */
using System.Reflection;
using BELNOVIK.Switch.Airbrake.Services.Interfaces;
using Caliburn.Micro;
using ElneRio.Tests.Backend;
using ElneRio.ViewModels;
using ElneRio.ViewModels.Palettes;
using Hangfire;
using Hangfire.Storage;
using ZENVERO.Acad.BusinessLogic.Services.Interfaces;
using ZENVERO.BusinessLogic.Services.Interfaces;
using ZENVERO.BusinessLogic.Utils.Services.Belnovik.Interfaces;
using ZENVERO.BusinessLogic.Utils.Services.Wellalia.Interfaces;
using ZENVERO.CommonViews.ViewModels;
using ZENVERO.CommonViews.ViewModels.Generic;
using ZENVERO.Languages.Services.Interfaces;

namespace ElneRio.Tests.Plugin;

// IoC, Hangfire's storage and the project are static: these tests run in the collection that
// already runs one after another.
[Collection(BackendCollection.Name)]
public class BootstrapperTests
{
    [Fact]
    public void The_container_resolves_what_the_plugin_its_commands_and_palettes_ask_for()
    {
        PluginStart.Start();
        Type[] asked =
        [
            // Plugin's constructor
            typeof(IAirbrakeService), typeof(IMultiLanguagesService), typeof(IRibbonService), typeof(ISettingsService),
            typeof(ISoftwareVersionService), typeof(IPluginContextService), typeof(ILoginService), typeof(IContextService), typeof(IFC1Logger),
            // the commands, buttons and handlers
            typeof(IZoningService), typeof(IProjectService), typeof(IOrganizationService), typeof(IFcDocumentService),
            typeof(IDrawingCleanService), typeof(IDrawingColorService), typeof(IDrawingService), typeof(IPolylineService), typeof(ITextService),
            typeof(IExternalReferenceService), typeof(IImportRevitService), typeof(IImportClassiqService), typeof(IWindowManager),
            // the palettes and dialogs they open
            typeof(ToolsPaletteViewModel), typeof(ItemsPaletteViewModel), typeof(BatchRenameViewModel), typeof(LayerCountViewModel),
            typeof(LayerChoiceViewModel), typeof(GetTextViewModel), typeof(ErrorViewModel), typeof(AvertViewModel),
            typeof(NewUpdateViewModel), typeof(ModuleChoiceViewModel),
        ];

        // IoC.GetInstance here goes straight to provider.GetService, which returns null for an
        // unregistered type instead of throwing, so the filtered list holds exactly the
        // unresolvable types and xunit prints them when it is not empty.
        Assert.Empty(asked.Where(type => IoC.GetInstance(type, null) == null));
        var palette = IoC.Get<BrowserPaletteViewModel>();
        // The palette is unsubscribed from the static project event before anything else runs, so
        // it cannot react in later tests. Getting the palette again must return the same object,
        // which holds only while the palette is registered as a single shared instance.
        PluginStart.Detach(palette);
        Assert.Same(palette, IoC.Get<BrowserPaletteViewModel>());
    }

    [Fact]
    public void The_log_upload_runs_every_five_minutes_through_the_logger_until_sign_out()
    {
        PluginStart.Start();
        // Plugin's constructor keeps the logger there for its static methods (the constructor
        // itself shows a WPF message box on failure, so it does not compile here).
        typeof(global::ElneRio.Plugin).GetField("_fc1Logger", BindingFlags.NonPublic | BindingFlags.Static)!.SetValue(null, IoC.Get<IFC1Logger>());

        global::ElneRio.Plugin.StartRecurringJob();
        // Single below needs exactly one recurring job in the storage, so a job left scheduled by
        // another test would make this test fail.
        using var connection = JobStorage.Current.GetConnection();
        var upload = Assert.Single(connection.GetRecurringJobs());
        Assert.Equal("*/5 * * * *", upload.Cron);
        Assert.Equal(nameof(IFC1Logger.SendTo), upload.Job.Method.Name);
        // IsType checks the exact runtime type. The next line then requires that activating the
        // job's declared type returns the very logger instance IoC holds, not a new one.
        Assert.IsType<JobActivator>(Hangfire.JobActivator.Current);
        Assert.Same(IoC.Get<IFC1Logger>(), Hangfire.JobActivator.Current.ActivateJob(upload.Job.Type));

        global::ElneRio.Plugin.StopRecuringJob();
        // The same open connection is reused, so it must show the removal at once.
        Assert.Empty(connection.GetRecurringJobs());
    }
}
