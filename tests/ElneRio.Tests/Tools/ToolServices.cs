using AutoMapper;
using BELNOVIK.Switch.Airbrake.Extensions;
using Caliburn.Micro;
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

namespace ElneRio.Tests.Tools;

/// <summary>
/// The AutoCAD-side services as AddAcadServices registers them beside the business-logic ones,
/// also reached through Caliburn's IoC as the plug-in's bootstrapper hands them on.
/// </summary>
internal static class ToolServices
{
    public static ServiceProvider Build()
    {
        var mapper = new MapperConfiguration(e => e.AddProfile<AutoMapperProfile>()).CreateMapper();
        var provider = new ServiceCollection()
            .AddTransient(_ => mapper)
            .AddAcadServices()
            .AddLanguagesServices()
            .AddUtilsServices()
            .AddBusinessLogicServices()
            .AddAirbrakeService(new AirbrakeConfig())
            .BuildServiceProvider();
        var settings = provider.GetRequiredService<ISettingsService>();
        settings.SetVersion(new Version(1, 0, 0));
        settings.SetSoftware(Software.Belnovik);
        provider.GetRequiredService<IFC1Logger>().Initialize("tests");
        provider.GetRequiredService<IMultiLanguagesService>().SetLanguage("en-US");
        IoC.GetInstance = (type, key) => provider.GetService(type);
        IoC.GetAllInstances = type => provider.GetServices(type);
        return provider;
    }
}
