/*
 * Checks that the Airbrake service posts a notice only after ISettingsService allows information
 * to be sent. A local HttpListener records each request body and answers 201. The service is
 * registered with that listener's address as its host. One notice is sent before
 * SetAllowInfoToBeSent(true) and one after, and the recorded bodies are compared.
 */
using System.Net;
using System.Net.Sockets;
using System.Text;
using BELNOVIK.Switch.Airbrake.Extensions;
using BELNOVIK.Switch.Airbrake.Services.Interfaces;
using Microsoft.Extensions.DependencyInjection;
using Sharpbrake.Client;
using Sharpbrake.Client.Model;
using ZENVERO.BusinessLogic.Utils.Extensions;
using ZENVERO.BusinessLogic.Utils.Services.Belnovik.Interfaces;

namespace ElneRio.Tests.Airbrake;

public class AirbrakeServiceTests
{
    [Fact]
    public async Task Notify_sends_only_once_the_user_allows_information_to_be_sent()
    {
        // A TcpListener on port 0 asks the OS for a free port, reads it, and releases it so
        // HttpListener can bind the same port.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var port = ((IPEndPoint)listener.LocalEndpoint).Port;
        using var http = new HttpListener();
        listener.Stop();
        http.Prefixes.Add($"http://127.0.0.1:{port}/");
        http.Start();
        var received = new List<string>();
        // This loop runs in the background and nothing awaits it. It adds each body under a lock
        // because the test thread reads the same list.
        _ = Task.Run(async () =>
        {
            while (http.IsListening)
            {
                var context = await http.GetContextAsync();
                using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                {
                    lock (received) received.Add(reader.ReadToEnd());
                }
                context.Response.StatusCode = 201;
                context.Response.Close();
            }
        });

        var provider = new ServiceCollection()
            .AddUtilsServices()
            .AddAirbrakeService(new AirbrakeConfig { ProjectId = "1", ProjectKey = "key", Environment = "test", Host = $"http://127.0.0.1:{port}/" })
            .BuildServiceProvider();
        var airbrake = provider.GetRequiredService<IAirbrakeService>();
        var settings = provider.GetRequiredService<ISettingsService>();

        await airbrake.Notify(Severity.Error, new InvalidOperationException("while inactive"));
        // Notify has completed and no request reached the listener, so nothing is posted before
        // permission.
        Assert.Empty(received);

        settings.SetAllowInfoToBeSent(true);
        await airbrake.Notify(Severity.Critical, new InvalidOperationException("once allowed"));

        // Exactly one body has arrived, so the notice sent before permission was dropped rather
        // than held and sent later.
        var notice = Assert.Single(received);
        Assert.Contains("once allowed", notice);
        Assert.Contains(nameof(InvalidOperationException), notice);
        http.Stop();
    }
}
