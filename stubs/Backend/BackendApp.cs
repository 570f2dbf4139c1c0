// Stand-in for the product's back end, which can't be had here: builds the app that serves, in
// memory, the API, global API, log, software-version and sign-in paths that the plug-in's services
// call (all hosts land on this one app). Tests host it in-process with Start(url).
using System.Text.Json;

namespace Backend;

public static class BackendApp
{
    public static WebApplication Build(string[] args)
    {
        var builder = WebApplication.CreateBuilder(args);
        builder.Services.AddSingleton<BackendStore>();
        var app = builder.Build();
        var store = app.Services.GetRequiredService<BackendStore>();
        // One request at a time: the store is plain collections.
        var gate = new SemaphoreSlim(1, 1);
        app.Use(async (context, next) =>
        {
            await gate.WaitAsync();
            try
            {
                store.BaseUrl = context.Request.Scheme + "://" + context.Request.Host;
                await next();
            }
            catch (JsonException) when (!context.Response.HasStarted)
            {
                context.Response.StatusCode = StatusCodes.Status400BadRequest;
            }
            finally
            {
                gate.Release();
            }
        });
        foreach (var endpoints in new Endpoints[] { new AuthEndpoints(store), new AccountEndpoints(store), new ProjectEndpoints(store), new LocationEndpoints(store), new MediaEndpoints(store) })
            endpoints.Map(app);
        return app;
    }

    /// <summary>Starts the app on url (e.g. http://127.0.0.1:5123) and returns once it listens; dispose it to stop.</summary>
    public static WebApplication Start(string url)
    {
        var app = Build(["--urls", url, "--Logging:LogLevel:Default", "Warning"]);
        app.StartAsync().GetAwaiter().GetResult();
        return app;
    }
}
