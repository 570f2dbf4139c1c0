using AutoMapper;
using BELNOVIK.Switch.Airbrake.Extensions;
using Microsoft.Extensions.DependencyInjection;
using Sharpbrake.Client;
using ZENVERO.Acad.BusinessLogic.Extensions;
using ZENVERO.BusinessLogic.Extensions;
using ZENVERO.BusinessLogic.Services.Interfaces;
using ZENVERO.BusinessLogic.Utils.Extensions;
using ZENVERO.BusinessLogic.Utils.Helpers;
using ZENVERO.BusinessLogic.Utils.Models.Belnovik;
using ZENVERO.BusinessLogic.Utils.Services.Belnovik.Interfaces;
using ZENVERO.Languages.Extensions;
using ZENVERO.Languages.Services.Interfaces;

namespace ElneRio.Tests.ZoningJobs;

/// <summary>The AutoCAD-side services as AddAcadServices registers them, beside the business-logic ones.</summary>
internal static class ZoningProvider
{
    public static ServiceProvider Build()
    {
        var mapper = new MapperConfiguration(e => e.AddProfile<AutoMapperProfile>()).CreateMapper();
        var provider = new ServiceCollection()
            .AddTransient(_ => mapper)
            .AddLanguagesServices()
            .AddUtilsServices()
            .AddBusinessLogicServices()
            .AddAirbrakeService(new AirbrakeConfig())
            .AddAcadServices()
            .BuildServiceProvider();
        var settings = provider.GetRequiredService<ISettingsService>();
        settings.SetVersion(new Version(1, 0, 0));
        settings.SetSoftware(Software.Belnovik);
        provider.GetRequiredService<IFC1Logger>().Initialize("tests");
        provider.GetRequiredService<IMultiLanguagesService>().SetLanguage("en-US");
        Caliburn.Micro.IoC.GetInstance = (type, key) => provider.GetService(type);
        return provider;
    }
}
