/*
 * Builds a service provider for the business-logic tests. It registers one mapper made from
 * AutoMapperProfile, the languages, utils and business-logic services, and an Airbrake service
 * with a default config, then runs the optional register hook before building. Once built, it sets
 * version 1.0.0 and the software value on the settings, initializes the logger with "tests" and
 * selects en-US, so every service resolved from it starts in that state.
 */
using AutoMapper;
using BELNOVIK.Switch.Airbrake.Extensions;
using Microsoft.Extensions.DependencyInjection;
using Sharpbrake.Client;
using ZENVERO.BusinessLogic.Extensions;
using ZENVERO.BusinessLogic.Services.Interfaces;
using ZENVERO.BusinessLogic.Utils.Extensions;
using ZENVERO.BusinessLogic.Utils.Helpers;
using ZENVERO.BusinessLogic.Utils.Models.Belnovik;
using ZENVERO.BusinessLogic.Utils.Services.Belnovik.Interfaces;
using ZENVERO.Languages.Extensions;
using ZENVERO.Languages.Services.Interfaces;

namespace ElneRio.Tests.BusinessLogic;

/// <summary>
/// The services registered as PluginBootstrapper registers them (the AutoCAD-side ones through
/// register), with the mapper of ZENVERO.BusinessLogic.Utils' profile,
/// and the settings and logger set up as Plugin.Initialize does.
/// </summary>
internal static class BusinessLogicProvider
{
    public static ServiceProvider Build(Action<IServiceCollection> register = null)
    {
        // Built once and returned by a transient factory, so every resolve hands back this same
        // mapper instance.
        var mapper = new MapperConfiguration(e => e.AddProfile<AutoMapperProfile>()).CreateMapper();
        var services = new ServiceCollection()
            .AddTransient(_ => mapper)
            .AddLanguagesServices()
            .AddUtilsServices()
            .AddBusinessLogicServices()
            .AddAirbrakeService(new AirbrakeConfig());
        // Runs before BuildServiceProvider, so a caller's registrations can add to the defaults
        // or, being registered last, take their place for single resolves.
        register?.Invoke(services);
        var provider = services.BuildServiceProvider();
        var settings = provider.GetRequiredService<ISettingsService>();
        settings.SetVersion(new Version(1, 0, 0));
        settings.SetSoftware(Software.Belnovik);
        provider.GetRequiredService<IFC1Logger>().Initialize("tests");
        provider.GetRequiredService<IMultiLanguagesService>().SetLanguage("en-US");
        return provider;
    }
}
