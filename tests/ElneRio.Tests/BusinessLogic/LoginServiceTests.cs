/*
 * Runs the login service's saved-session path against a local HttpListener that acts as the token
 * end point. The test saves a user, auto-logs in from the saved file, and checks how each refresh
 * answer is applied. The listener answers refresh-1 with a new access token only, refresh-2 with a
 * new access token and refresh-3, and anything else with 403 and invalid_grant. The session file
 * sits in the plug-in temp path and may already hold a session, so its bytes are kept first and
 * then written back or deleted at the end.
 */
using System.Net;
using System.Net.Sockets;
using System.Text;
using ElneRio.Tests.Backend;
using Microsoft.Extensions.DependencyInjection;
using ZENVERO.BusinessLogic.Services.Interfaces;
using ZENVERO.BusinessLogic.Utils.Services.Belnovik.Interfaces;
using ZENVERO.Models.Models;

namespace ElneRio.Tests.BusinessLogic;

[Collection(BackendCollection.Name)]
public class LoginServiceTests
{
    [Fact]
    public async Task AutoLogin_reads_the_saved_session_back_and_drops_one_whose_refresh_is_refused()
    {
        // The same port goes into the listener prefix and into the backend URL below, so the
        // service's refresh requests reach this loop.
        var port = FreePort();
        using var tokenEndPoint = new HttpListener();
        tokenEndPoint.Prefixes.Add($"http://127.0.0.1:{port}/oauth/");
        tokenEndPoint.Start();
        // Serves one request per pass for as long as the listener is listening.
        _ = Task.Run(async () =>
        {
            while (tokenEndPoint.IsListening)
            {
                var context = await tokenEndPoint.GetContextAsync();
                var form = new StreamReader(context.Request.InputStream).ReadToEnd();
                // Answers a refresh as the sign-in service does: a new access token, no refresh token;
                // refresh-2 is rotated to refresh-3, as a service that rotates refresh tokens does.
                var rotated = form.Contains("grant_type=refresh_token") && form.Contains("refresh_token=refresh-2");
                // && binds tighter than ||, so known means rotated, or else a refresh grant
                // carrying refresh-1.
                var known = rotated || form.Contains("grant_type=refresh_token") && form.Contains("refresh_token=refresh-1");
                context.Response.StatusCode = known ? 200 : 403;
                // The response JSON is built by hand. Only the rotated case adds a refresh_token
                // field, so the answer to refresh-1 has none.
                var body = Encoding.UTF8.GetBytes(known ? $"{{\"access_token\":\"{Jwt("{\"fcUserId\":\"user-7\",\"name\":\"Ada\"}")}\",\"token_type\":\"Bearer\"{(rotated ? ",\"refresh_token\":\"refresh-3\"" : "")}}}" : "{\"error\":\"invalid_grant\"}");
                context.Response.OutputStream.Write(body);
                context.Response.Close();
            }
        });
        var provider = BusinessLogicProvider.Build();
        provider.GetRequiredService<ISettingsService>().SetBackendUrl($"http://127.0.0.1:{port}/");
        var loginService = provider.GetRequiredService<ILoginService>();
        var sessionFile = Path.Combine(provider.GetRequiredService<IPluginContextService>().GetTempPath(), "7be1faae-4bf0-41d6-b673-2735c991a5cf.fc");
        // Null when no session file exists yet; the finally block then deletes the file instead of
        // restoring it.
        var usersSession = File.Exists(sessionFile) ? File.ReadAllBytes(sessionFile) : null;
        try
        {
            loginService.CurrentUser = new User { AccessToken = "access-0", IdToken = "id-0", RefreshToken = "refresh-1", DataCenter = "production", IsActive = true };
            loginService.Save();
            // The saved file must not hold the refresh token as plain text.
            Assert.DoesNotContain("refresh-1", File.ReadAllText(sessionFile));

            await loginService.AutoLogin();

            Assert.True(loginService.CurrentUser.IsActive);
            // The answer carried no refresh_token, so the service keeps the one it already had.
            Assert.Equal("refresh-1", loginService.CurrentUser.RefreshToken);
            // Matches the fcUserId claim inside the returned access token.
            Assert.Equal("user-7", loginService.CurrentUser.FcUserId);
            Assert.Equal(Jwt("{\"fcUserId\":\"user-7\",\"name\":\"Ada\"}"), loginService.CurrentUser.AccessToken);

            loginService.CurrentUser.RefreshToken = "refresh-2";
            loginService.Save();
            await loginService.AutoLogin();

            Assert.True(loginService.CurrentUser.IsActive);
            // The rotated token from the answer replaces refresh-2.
            Assert.Equal("refresh-3", loginService.CurrentUser.RefreshToken);

            loginService.CurrentUser.RefreshToken = "refresh-revoked";
            loginService.Save();
            await loginService.AutoLogin();

            // A 403 on refresh leaves the user inactive and removes the saved session file.
            Assert.False(loginService.CurrentUser.IsActive);
            Assert.False(File.Exists(sessionFile));
        }
        finally
        {
            if (usersSession != null)
                File.WriteAllBytes(sessionFile, usersSession);
            else
                File.Delete(sessionFile);
            tokenEndPoint.Stop();
        }
    }

    internal static int FreePort()
    {
        // Port 0 lets the operating system pick a free port, which is read from LocalEndpoint
        // before the listener stops.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    /// <summary>
    /// An unsigned JWT holding the given claims.
    /// </summary>
    private static string Jwt(string claims)
    {
        // Base64url without padding: '=' trimmed, '+' turned into '-' and '/' into '_'.
        static string Part(string json) => Convert.ToBase64String(Encoding.UTF8.GetBytes(json)).TrimEnd('=').Replace('+', '-').Replace('/', '_');
        // A header with alg none, then the claims, then an empty signature after the final dot.
        return Part("{\"alg\":\"none\",\"typ\":\"JWT\"}") + "." + Part(claims) + ".";
    }
}
