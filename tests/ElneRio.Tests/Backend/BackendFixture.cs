using Backend;
using ElneRio.Tests.BusinessLogic;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using ZENVERO.BusinessLogic.Services.Interfaces;
using ZENVERO.BusinessLogic.Utils.Helpers;
using ZENVERO.BusinessLogic.Utils.Services.Belnovik.Interfaces;
using ZENVERO.Models.Models;

namespace ElneRio.Tests.Backend;

/// <summary>
/// Tests that share the back-end stand-in, the user's session file or the static project run one
/// after another in this collection.
/// </summary>
[CollectionDefinition(Name)]
public class BackendCollection : ICollectionFixture<BackendFixture>
{
    public const string Name = "Back end and session file";
}

/// <summary>
/// The back-end stand-in hosted on 127.0.0.1 and a free port for the whole collection. Keeps the
/// user's session file aside while the tests run and removes the stand-in project's cache.
/// </summary>
public sealed class BackendFixture : IDisposable
{
    private readonly WebApplication _app = BackendApp.Start("http://127.0.0.1:0");
    private readonly string _sessionFile;
    private readonly byte[] _usersSession;

    public BackendFixture()
    {
        using var provider = BusinessLogicProvider.Build();
        var pluginContextService = provider.GetRequiredService<IPluginContextService>();
        _sessionFile = Path.Combine(pluginContextService.GetTempPath(), "7be1faae-4bf0-41d6-b673-2735c991a5cf.fc");
        _usersSession = File.Exists(_sessionFile) ? File.ReadAllBytes(_sessionFile) : null;
    }

    public string Url => _app.Urls.First();

    public BackendStore Store => _app.Services.GetRequiredService<BackendStore>();

    /// <summary>
    /// The stand-in's organization answers an unpaid offer until a test sets one itself.
    /// </summary>
    public void SetOffer(string offerType) =>
        Store.Save("subscriptions", "", BackendStore.OrganizationId, new System.Text.Json.Nodes.JsonObject
        {
            ["subscription_id"] = BackendStore.Id(100), ["name"] = offerType, ["offer_type"] = offerType, ["is_free"] = offerType == "Free"
        });

    /// <summary>
    /// The services of a new start of the plug-in, pointed at the stand-in.
    /// </summary>
    public ServiceProvider Start(Action<IServiceCollection> register = null)
    {
        var provider = BusinessLogicProvider.Build(register);
        provider.GetRequiredService<ISettingsService>().SetBackendUrl(Url);
        return provider;
    }

    /// <summary>
    /// A new start with the stand-in's user signed in with a password.
    /// </summary>
    public ServiceProvider SignedIn(Action<IServiceCollection> register = null)
    {
        var provider = Start(register);
        provider.GetRequiredService<ILoginService>().Login(BackendStore.UserLogin, BackendStore.UserPassword);
        return provider;
    }

    /// <summary>
    /// The stand-in's project as the project manager opens it: read by id, then made current.
    /// </summary>
    public static Project OpenProject(ServiceProvider provider)
    {
        var project = provider.GetRequiredService<IProjectService>().GetProject(BackendStore.ProjectId);
        Project.Instance = null;
        Project.Instance = project;
        return project;
    }

    public void Dispose()
    {
        _app.DisposeAsync().AsTask().GetAwaiter().GetResult();
        if (_usersSession != null)
            File.WriteAllBytes(_sessionFile, _usersSession);
        else
            File.Delete(_sessionFile);
        using var provider = BusinessLogicProvider.Build();
        foreach (var dir in new[] { Path.Combine(FcPath.GetDocumentPath(), "Projects", BackendStore.ProjectId), Path.Combine(provider.GetRequiredService<IPluginContextService>().GetCachePath(), BackendStore.ProjectId) })
            if (Directory.Exists(dir))
                Directory.Delete(dir, true);
    }
}
