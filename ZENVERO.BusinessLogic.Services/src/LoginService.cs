/*
 * Signs a user in through Auth0, either with a password grant or with a browser authorization-code
 * flow using PKCE, and keeps the resulting session on CurrentUser. The browser flow builds an
 * authorize URL with a random state, nonce and code verifier, then opens it in the default
 * browser. It waits on a local HttpListener for the redirect, checks the state and exchanges the
 * code for tokens. Every token response goes through ApplyToken and then DecodeToken, which copies
 * JWT claims onto CurrentUser. Save encrypts CurrentUser to a fixed temp file, and Load reads it
 * back, refreshes its tokens and saves it again. CurrentUser, the listener and the pending state
 * are shared instance fields, so CreateSsoUrl must run before a redirect is parsed.
 */
using AutoMapper;
using ZENVERO.BusinessLogic.Services.Interfaces;
using ZENVERO.Languages.Services.Interfaces;
using ZENVERO.Models.Dtos;
using ZENVERO.Models.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IdentityModel.Tokens.Jwt;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace ZENVERO.BusinessLogic.Services
{
    /// <summary>
    /// Interacts with the Belnovik server using OpenID Connect (OIDC) / OAuth2 via Auth0.
    /// </summary>
    public class LoginService : ILoginService
    {
        /// <summary>
        /// Injected collaborators; _pluginContextService supplies every Auth0 endpoint value, the
        /// client id, audience, redirect URL, temp path and the user-info URL and bearer token used
        /// below.
        /// </summary>
        private readonly IUserService _userService;
        private readonly IPluginContextService _pluginContextService;
        private readonly IMediaService _mediaService;
        private readonly IMultiLanguagesService _multiLanguagesService;
        private readonly IFC1Logger _fc1Logger;

        /// <summary>
        /// PKCE challenge method sent in the authorize URL; it must match how
        /// GenerateCodeChallengeAndVerifier derives the challenge, which is a SHA-256 hash in
        /// base64url.
        /// </summary>
        private const string Auth0ChallengeMethod = "S256";
        /// <summary>
        /// Sent both in the authorize URL and in the password grant; offline_access is the scope
        /// under which Auth0 returns the refresh token that RefreshToken and RevokeToken use.
        /// </summary>
        private const string Auth0Scope = "openid profile email offline_access";

        /// <summary>
        /// Session state for the signed-in user; the constructor, InitCurrentUser and Load replace
        /// the instance, while the token and claim methods change it in place.
        /// </summary>
        public User CurrentUser { get; set; }
        /// <summary>
        /// Loopback listener for the browser redirect, kept as a field so a later SSO attempt can
        /// close one that is still listening.
        /// </summary>
        private HttpListener _httpListener;
        /// <summary>
        /// State from the most recent CreateSsoUrl call; a redirect is accepted only if it carries
        /// this exact value, so only the URL from the latest call can complete.
        /// </summary>
        private string _ssoState;

        public LoginService(IUserService userService,
            IPluginContextService pluginContextService,
            IMediaService mediaService,
            IMultiLanguagesService multiLanguagesService,
            IFC1Logger fC1Logger)
        {
            _userService = userService;
            _pluginContextService = pluginContextService;
            _mediaService = mediaService;
            _multiLanguagesService = multiLanguagesService;
            _fc1Logger = fC1Logger;
            // Starting with an empty User lets the setters below dereference CurrentUser before
            // any login has run.
            InitCurrentUser();
        }


        public void InitCurrentUser()
        {
            // Replacing the object, rather than clearing fields, discards tokens, claims, data
            // center and connection mode all at once.
            CurrentUser = new User();
        }

        public void SetUserConnectionMode(string ssoName)
        {
            // Matching is exact and case-sensitive, so "Google" falls to the default branch. Login
            // passes "" to select LoginPassword.
            switch (ssoName)
            {
                case "google":
                    CurrentUser.UserConnexionMode = UserConnexionMode.SSOGoogle;
                    break;
                case "apple":
                    CurrentUser.UserConnexionMode = UserConnexionMode.SSOApple;
                    break;
                case "microsoft":
                    CurrentUser.UserConnexionMode = UserConnexionMode.SSOMicrosoft;
                    break;
                case "":
                case null:
                    CurrentUser.UserConnexionMode = UserConnexionMode.LoginPassword;
                    break;
                // Any name other than the three listed and empty/null is treated as
                // SSOClient, including ids passed through LoginWithSSoClient.
                default:
                    CurrentUser.UserConnexionMode = UserConnexionMode.SSOClient;
                    break;
            }
        }

        public void SetUserDataCenter(string dataCenter)
        {
            // Stored on CurrentUser so that Save serializes it and Refresh can read it back to
            // choose the environment.
            CurrentUser.DataCenter = dataCenter;
        }

        /// <summary>
        /// Queries the Belnovik server to decide whether this account should be authenticated
        /// through an SSO client. Returns the <c>idp_info</c> payload or <see cref="string.Empty"/>.
        /// </summary>
        public string VerifySSOClient(string loginName)
        {
            // Both the request URL and the bearer token come from the plugin context, not from any
            // user session.
            var url = _pluginContextService.GetUserAuthInfoUrl(loginName);
            var token = _pluginContextService.GetBelnovikToken();

            try
            {
                using var httpClient = new HttpClient();
                httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token);
                using var request = new HttpRequestMessage(HttpMethod.Get, url);
                var response = httpClient.SendAsync(request);
                // The send is awaited synchronously through Result; any status other than 200,
                // including other 2xx codes, yields an empty string.
                if (response.Result.StatusCode != HttpStatusCode.OK)
                {
                    return string.Empty;
                }

                var resultJson = response.Result.Content.ReadAsStringAsync().Result;
                JObject objValue = JObject.Parse(resultJson);
                // A missing or null exists field counts as false. When exists is true but idp_info
                // is absent, the result is still empty. If idp_info is an object, its JSON text is
                // returned. Example: {"exists":true,"idp_info":"x"} returns "x".
                bool exists = objValue["exists"]?.Value<bool>() ?? false;
                return exists ? (objValue["idp_info"]?.ToString() ?? string.Empty) : string.Empty;
            }
            catch (Exception ex)
            {
                // Network, parse and JSON type errors are logged and reported as an empty string,
                // so callers see the same result as for an account without SSO.
                _fc1Logger.Error(FC1LoggerForWhat.Elastic, ex, "VerifySSOClient failed for " + loginName);
                return string.Empty;
            }
        }

        public string GetSSOClient(string loginName)
        {
            // An empty result means no SSO client. Otherwise the plugin context may map the idp
            // info to an Auth0 connection name, and the raw idp info is used when it returns null.
            var ssoInfo = VerifySSOClient(loginName);
            if (string.IsNullOrEmpty(ssoInfo))
            {
                return string.Empty;
            }

            return _pluginContextService.GetAuth0Connection(ssoInfo) ?? ssoInfo;
        }

        public void LoginWithSSoClient(string loginName, string idp, string ssoId)
        {
            // The idp name only sets the connection mode (any unlisted name becomes SSOClient);
            // ssoId is passed on unchanged as the Auth0 connection.
            _fc1Logger.Information(FC1LoggerForWhat.Elastic, "Login with ssoClient " + idp);
            SetUserConnectionMode(idp);
            LoginWithAllSSo(ssoId);
        }

        public void LoginWithSSo(string ssoName)
        {
            _fc1Logger.Information(FC1LoggerForWhat.Elastic, "Login with sso " + ssoName);
            SetUserConnectionMode(ssoName);
            // Unlike the client path, the provider name is translated to an Auth0 connection
            // before the browser flow starts.
            var connection = _pluginContextService.GetAuth0Connection(ssoName);
            LoginWithAllSSo(connection);
        }

        private void LoginWithAllSSo(string connection)
        {
            _fc1Logger.Information(FC1LoggerForWhat.Elastic, "LoginWithAllSSo with connection " + connection);
            // CreateSsoUrl also stores the new state in _ssoState, which the redirect parsing
            // below compares against.
            var (ssoUrl, codeVerifier) = CreateSsoUrl(connection);

            var redirectUrl = _pluginContextService.GetAuth0RedirectUrl();

            // A listener left running by an earlier attempt would hold the same prefix and
            // conflict with the new one, so it is closed first.
            if (_httpListener != null && _httpListener.IsListening)
            {
                _httpListener.Close();
            }

            _httpListener = new HttpListener();
            // HttpListener requires a prefix that ends with a slash, so the configured redirect
            // URL must have that form; it is also the redirect_uri sent to Auth0.
            _httpListener.Prefixes.Add(redirectUrl);
            _httpListener.Start();

            // UseShellExecute makes the OS open the URL in the default browser instead of treating
            // it as a program to run.
            Process.Start(new ProcessStartInfo(ssoUrl) { UseShellExecute = true });

            // Blocks the calling thread until the first request reaches the prefix; that request
            // is treated as the redirect.
            var context = Task.Run(() => _httpListener.GetContextAsync()).Result;

            // With response_mode=query the authorization code comes back on the query string.
            var rawQuery = context.Request.Url?.Query ?? string.Empty;
            // Url.Query keeps its leading question mark, which is stripped so the parser sees bare
            // name=value pairs.
            if (rawQuery.StartsWith("?"))
            {
                rawQuery = rawQuery.Substring(1);
            }

            try
            {
                // Parsing throws on an error parameter or a state mismatch, so no token request is
                // made in either case.
                var code = DecodeTokenFromUrlFragment(rawQuery);
                GetTokenByCode(code, codeVerifier);

                var message = _multiLanguagesService.GetString("authentication.success.browser.description");
                // The success page is written only after the token exchange and claim decoding
                // have both completed.
                DisplayHtmlResult(context, message);
            }
            catch (Exception ex)
            {
                _fc1Logger.Error(FC1LoggerForWhat.Elastic, ex, "LoginWithAllSSo connection=" + connection + " => error");
                // The exception message is shown in the browser tab first, then the exception is
                // rethrown to the caller.
                DisplayHtmlResult(context, ex.Message);
                throw;
            }
            finally
            {
                // Closing in finally releases the prefix whether the exchange succeeded or failed,
                // so the next attempt can start a new listener.
                _httpListener.Close();
            }
        }

        public void Login(string loginName, string password)
        {
            _fc1Logger.Information(FC1LoggerForWhat.Elastic, "Login with password");
            SetUserConnectionMode("");

            var auth0Domain = _pluginContextService.GetAuth0Domain();
            var clientId = _pluginContextService.GetAuth0ClientId();
            var audience = _pluginContextService.GetAuth0Audience();
            var databaseConnection = _pluginContextService.GetAuth0DatabaseConnection();
            var tokenUrl = auth0Domain + "/oauth/token";

            // The password-realm grant names the database connection as realm; the audience
            // selects the API that the access token is issued for.
            var requestData = new Dictionary<string, string>
            {
                { "grant_type", "http://auth0.com/oauth/grant-type/password-realm" },
                { "realm", databaseConnection },
                { "username", loginName },
                { "password", password },
                { "client_id", clientId },
                { "audience", audience },
                { "scope", Auth0Scope },
            };

            using var httpClient = new HttpClient();
            using var request = new HttpRequestMessage(HttpMethod.Post, tokenUrl);
            request.Content = new FormUrlEncodedContent(requestData);
            var response = httpClient.SendAsync(request);
            // The body is read before the status check so that the server's error text can be
            // logged on failure.
            var json = response.Result.Content.ReadAsStringAsync().Result;

            if (!response.Result.IsSuccessStatusCode)
            {
                _fc1Logger.Error(FC1LoggerForWhat.Elastic, null, "Auth0 login failed: " + json);
                // The thrown message is the status code, which the sign-in screen compares; the
                // server's error text is in the log above.
                throw new HttpRequestException(((int)response.Result.StatusCode).ToString(), null, response.Result.StatusCode);
            }

            // Claims from the id token are applied after those of the access token, so when both
            // carry the same claim, the id token's value wins.
            var token = JsonConvert.DeserializeObject<TokenReturn>(json);
            ApplyToken(token);
            DecodeToken(token.access_token);
            if (!string.IsNullOrEmpty(token.id_token))
            {
                DecodeToken(token.id_token);
            }

            // IsActive here reflects whether an fcUserId claim has been found; if none was found,
            // Save deletes the stored file instead of writing it.
            Save();
        }

        private void RevokeToken()
        {
            _fc1Logger.Information(FC1LoggerForWhat.Elastic, "Revoke user token");
            // Only the refresh token is sent to the revoke endpoint; without one, the method
            // returns before making any request.
            if (string.IsNullOrEmpty(CurrentUser?.RefreshToken))
            {
                return;
            }

            var auth0Domain = _pluginContextService.GetAuth0Domain();
            var clientId = _pluginContextService.GetAuth0ClientId();
            var revokeUrl = auth0Domain + "/oauth/revoke";

            var requestData = new Dictionary<string, string>
            {
                { "client_id", clientId },
                { "token", CurrentUser.RefreshToken },
            };

            try
            {
                using var httpClient = new HttpClient();
                using var request = new HttpRequestMessage(HttpMethod.Post, revokeUrl);
                request.Content = new FormUrlEncodedContent(requestData);
                // Revocation is best effort: exceptions are logged and swallowed, so Logout goes
                // on to clear the local session either way.
                httpClient.SendAsync(request).Wait();
            }
            catch (Exception ex)
            {
                _fc1Logger.Error(FC1LoggerForWhat.Elastic, ex, "Failed to revoke token");
            }
        }

        private void DisplayHtmlResult(HttpListenerContext context, string message)
        {
            // The template must contain no braces other than {0}, since string.Format would treat
            // them as placeholders. The message is HTML-encoded so that characters such as < and &
            // display literally.
            const string htmlContent = @"<!doctype html><html lang=""en""><head><meta charset=""utf-8""><title>Belnovik One CAD</title></head><body><p>{0}</p></body></html>";
            var html = string.Format(htmlContent, WebUtility.HtmlEncode(message));
            var buffer = Encoding.UTF8.GetBytes(html);

            using (var response = context.Response)
            {
                response.StatusCode = 200;
                response.KeepAlive = false;
                // The length comes from the UTF-8 byte count rather than the string length,
                // because non-ASCII characters encode to more than one byte.
                response.ContentLength64 = buffer.Length;

                using var ouput = context.Response.OutputStream;
                ouput.Write(buffer, 0, buffer.Length);
                context.Response.Close();

                // Holds the calling thread for 2.5 seconds after the response is sent, before
                // LoginWithAllSSo closes the listener or rethrows.
                Thread.Sleep(2500);
            }
        }

        private void GetTokenByCode(string tokenCode, string codeVerifier)
        {
            _fc1Logger.Information(FC1LoggerForWhat.Elastic, "Get token from code");

            var auth0Domain = _pluginContextService.GetAuth0Domain();
            var clientId = _pluginContextService.GetAuth0ClientId();
            var redirectUrl = _pluginContextService.GetAuth0RedirectUrl();
            var tokenUrl = auth0Domain + "/oauth/token";

            // redirect_uri must equal the one in the authorize URL, and code_verifier is the plain
            // verifier whose hash was sent as code_challenge; the exchange fails if either
            // differs.
            var requestData = new Dictionary<string, string>
            {
                { "grant_type", "authorization_code" },
                { "client_id", clientId },
                { "redirect_uri", redirectUrl },
                { "code_verifier", codeVerifier },
                { "code", tokenCode },
            };

            using var httpClient = new HttpClient();
            using var request = new HttpRequestMessage(HttpMethod.Post, tokenUrl);
            request.Content = new FormUrlEncodedContent(requestData);
            var response = httpClient.SendAsync(request);
            var json = response.Result.Content.ReadAsStringAsync().Result;

            if (!response.Result.IsSuccessStatusCode)
            {
                _fc1Logger.Error(FC1LoggerForWhat.Elastic, null, "Auth0 token exchange failed: " + json);
                // The exception propagates to LoginWithAllSSo, which shows its message in the
                // browser and rethrows it.
                throw new Exception("Auth0 token exchange failed: " + json);
            }

            var token = JsonConvert.DeserializeObject<TokenReturn>(json);
            ApplyToken(token);
            DecodeToken(token.access_token);
            if (!string.IsNullOrEmpty(token.id_token))
            {
                DecodeToken(token.id_token);
            }
        }

        /// <summary>
        /// Exchanges the stored refresh token for new tokens; unlike the other token calls, this
        /// one awaits instead of blocking on Result.
        /// </summary>
        private async Task RefreshToken()
        {
            var auth0Domain = _pluginContextService.GetAuth0Domain();
            var clientId = _pluginContextService.GetAuth0ClientId();
            var tokenUrl = auth0Domain + "/oauth/token";

            var requestData = new Dictionary<string, string>
            {
                { "grant_type", "refresh_token" },
                { "client_id", clientId },
                { "refresh_token", CurrentUser.RefreshToken },
            };

            using var httpClient = new HttpClient();
            using var request = new HttpRequestMessage(HttpMethod.Post, tokenUrl);
            request.Content = new FormUrlEncodedContent(requestData);
            var response = await httpClient.SendAsync(request);
            var json = await response.Content.ReadAsStringAsync();

            if (!response.IsSuccessStatusCode)
            {
                _fc1Logger.Error(FC1LoggerForWhat.Elastic, null, "Auth0 token refresh failed: " + json);
                throw new Exception("Auth0 token refresh failed: " + json);
            }

            // Keeps the current refresh token when the response carries none.
            var token = JsonConvert.DeserializeObject<TokenReturn>(json);
            // A refresh response may carry no refresh_token, and ApplyToken overwrites all three
            // token fields, so the stored refresh token is copied in when none is returned to keep
            // it from being wiped.
            if (string.IsNullOrEmpty(token.refresh_token))
            {
                token.refresh_token = CurrentUser.RefreshToken;
            }
            ApplyToken(token);
            DecodeToken(token.access_token);
            if (!string.IsNullOrEmpty(token.id_token))
            {
                DecodeToken(token.id_token);
            }
        }

        /// <summary>
        /// Sets IsActive to true unconditionally; a later DecodeToken call sets it back to false if
        /// FcUserId is still empty.
        /// </summary>
        private void ApplyToken(TokenReturn token)
        {
            CurrentUser.AccessToken = token.access_token;
            CurrentUser.IdToken = token.id_token;
            CurrentUser.RefreshToken = token.refresh_token;
            CurrentUser.IsActive = true;
        }

        public (string ssoUrl, string codeVerifier) CreateSsoUrl(string connection)
        {
            var auth0Domain = _pluginContextService.GetAuth0Domain();
            var clientId = _pluginContextService.GetAuth0ClientId();
            var audience = _pluginContextService.GetAuth0Audience();
            var redirectUrl = _pluginContextService.GetAuth0RedirectUrl();

            // State and nonce are 16 random bytes each, which is 24 base64 characters with two '='
            // padding, or 22 characters once trimmed. Only the state is kept for checking the
            // redirect.
            var stateParameter = GenerateRandomBase64UrlString();
            _ssoState = stateParameter;
            var nonceParameter = GenerateRandomBase64UrlString();
            var (codeChallenge, codeVerifier) = GenerateCodeChallengeAndVerifier();

            // client_id, state, nonce and code_challenge are appended without escaping; state,
            // nonce and challenge use only base64url characters.
            var ssoUri = auth0Domain + "/authorize?" +
                "connection=" + Uri.EscapeDataString(connection) +
                "&client_id=" + clientId +
                "&response_type=code" +
                "&response_mode=query" +
                "&scope=" + Uri.EscapeDataString(Auth0Scope) +
                "&audience=" + Uri.EscapeDataString(audience) +
                "&redirect_uri=" + Uri.EscapeDataString(redirectUrl) +
                "&state=" + stateParameter +
                "&nonce=" + nonceParameter +
                "&code_challenge_method=" + Auth0ChallengeMethod +
                "&code_challenge=" + codeChallenge;

            return (ssoUri, codeVerifier);
        }

        private (string codeChallenge, string codeVerifier) GenerateCodeChallengeAndVerifier()
        {
            // Example: the 50-character verifier hashes to 32 bytes, whose base64 is 44 characters
            // ending in one '='; trimming that leaves a 43-character challenge.
            var codeVerifier = GenerateCodeToVerify();
            using var digestSha256 = SHA256.Create();
            // The hash covers the verifier's bytes, and UTF-8 matches ASCII for every character in
            // its alphabet.
            var hashBytes = digestSha256.ComputeHash(Encoding.UTF8.GetBytes(codeVerifier));
            var base64String = Convert.ToBase64String(hashBytes);

            // Builds the base64url code challenge for the PKCE.
            var codeChallenge = base64String.Replace("+", "-").Replace("/", "_").TrimEnd('=');
            return (codeChallenge, codeVerifier);
        }

        private string GenerateCodeToVerify()
        {
            // 66 unreserved URL characters; 50 picks fall inside the 43 to 128 character range
            // that PKCE allows for a verifier.
            const string chars = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789-._~";
            var result = new StringBuilder(50);
            for (var i = 0; i < 50; i++)
            {
                // GetInt32 draws uniformly from 0 to 65, so each character is picked without
                // modulo bias.
                result.Append(chars[RandomNumberGenerator.GetInt32(chars.Length)]);
            }

            return result.ToString();
        }

        private static string GenerateRandomBase64UrlString()
        {
            // Used for both the state and the nonce in CreateSsoUrl.
            var bytes = new byte[16];
            using (var random = RandomNumberGenerator.Create())
            {
                random.GetBytes(bytes);

                // Encodes the random bytes to base64 format.
                // Base64 format can have + and /, so we replace those characters.
                return Convert.ToBase64String(bytes).Replace("+", "-").Replace("/", "_").TrimEnd('=');
            }
        }

        /// <summary>
        /// Parses the parameters received from the HTTP listener and returns the authorization code.
        /// </summary>
        private string DecodeTokenFromUrlFragment(string urlFragment)
        {
            // A leading # is removed for the fragment form; LoginWithAllSSo has already removed
            // the ? from a query, so both forms arrive as bare pairs.
            if (urlFragment.StartsWith("#"))
            {
                urlFragment = urlFragment.Substring(1);
            }

            var error = string.Empty;
            var errorDescription = string.Empty;
            var code = string.Empty;
            string state = null;

            // Pairs are matched by prefix, and a repeated name keeps its last value; unknown pairs
            // are ignored. Example: "code=abc&state=xyz" gives code abc and state xyz.
            var fragmentJsonContent = urlFragment.Split('&');
            foreach (var fragmentItem in fragmentJsonContent)
            {
                if (fragmentItem.StartsWith("code="))
                {
                    code = Uri.UnescapeDataString(fragmentItem.Substring("code=".Length));
                }
                else if (fragmentItem.StartsWith("state="))
                {
                    state = Uri.UnescapeDataString(fragmentItem.Substring("state=".Length));
                }
                else if (fragmentItem.StartsWith("error="))
                {
                    error = Uri.UnescapeDataString(fragmentItem.Substring("error=".Length));
                }
                else if (fragmentItem.StartsWith("error_description="))
                {
                    // After unescaping, plus signs become spaces, because form-style encoding uses
                    // + for a space and UnescapeDataString leaves it as is.
                    errorDescription = Uri.UnescapeDataString(fragmentItem.Substring("error_description=".Length)).Replace("+", " ");
                }
            }

            // An error response is reported before the state check, using the description when one
            // is present.
            if (!string.IsNullOrEmpty(error))
            {
                throw new Exception(string.IsNullOrEmpty(errorDescription) ? error : errorDescription);
            }

            // The state must match the stored value exactly. With no stored state, every response
            // is rejected, and a response without a state pair leaves state null and also fails.
            if (string.IsNullOrEmpty(_ssoState) || !string.Equals(state, _ssoState, StringComparison.Ordinal))
            {
                throw new Exception("Invalid state parameter in authorization response");
            }

            // The code can still be empty if the state matched but no code pair arrived; that
            // empty value goes on to GetTokenByCode.
            return code;
        }

        /// <summary>
        /// Decodes a JWT and maps its claims to the FC user model.
        /// </summary>
        private void DecodeToken(string token)
        {
            // ReadJwtToken parses the token without validating its signature or lifetime, so the
            // claims are used exactly as received from the token endpoint.
            var handler = new JwtSecurityTokenHandler();
            try
            {
                // A token that cannot be read as a JWT is skipped by the empty catch below,
                // leaving CurrentUser and IsActive as they were.
                var jwtToken = handler.ReadJwtToken(token);
                foreach (var claim in jwtToken.Claims)
                {
                    // Only these four claim types are copied; a claim missing from this token
                    // leaves the earlier value on CurrentUser.
                    switch (claim.Type)
                    {
                        case "name":
                            CurrentUser.Name = claim.Value;
                            break;
                        case "email":
                            CurrentUser.Email = claim.Value;
                            break;
                        case "fcUserId":
                            CurrentUser.FcUserId = claim.Value;
                            break;
                        case "uid":
                            CurrentUser.LegacyId = claim.Value;
                            break;
                    }
                }

                // FcUserId may have been set by an earlier token, so decoding an id token without
                // fcUserId keeps the user active if the access token had one.
                CurrentUser.IsActive = !string.IsNullOrEmpty(CurrentUser.FcUserId);
            }
            catch
            {
            }
        }


        /// <summary>
        /// Fixed file names inside the temp path, so there is one stored session and one photo per
        /// temp folder.
        /// </summary>
        private string GetTmpFilePath()
        {
            return Path.Combine(_pluginContextService.GetTempPath(), "7be1faae-4bf0-41d6-b673-2735c991a5cf.fc");
        }

        private string GetTmpPhotoPath()
        {
            return Path.Combine(_pluginContextService.GetTempPath(), "5e978cbe-07a6-4578-b807-5a24560d1e6d.png");
        }

        public void Save()
        {
            _fc1Logger.Information(FC1LoggerForWhat.Elastic, "login - save result");

            var pathTmpFile = GetTmpFilePath();
            // Only an active user is written; otherwise the file is deleted, and File.Delete does
            // not throw when the file is absent.
            if (CurrentUser != null && CurrentUser.IsActive)
            {
                using var fs = File.Open(pathTmpFile, FileMode.Create);
                using var ms = new MemoryStream();
                // The whole User is serialized to JSON and buffered in memory, then the encryptor
                // writes the file.
                var serialized = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(CurrentUser));
                ms.Write(serialized, 0, serialized.Length);
                // Encrypts io.Streams.
                FcEncryptor.EncryptStream(ms, fs);
            }
            else
            {
                File.Delete(pathTmpFile);
            }
        }

        public async Task Load()
        {
            _fc1Logger.Information(FC1LoggerForWhat.Elastic, "Load user info");
            var pathTmpFile = GetTmpFilePath();
            _fc1Logger.Information(FC1LoggerForWhat.Elastic, "Load user info at " + pathTmpFile);
            if (File.Exists(pathTmpFile))
            {
                try
                {
                    _fc1Logger.Information(FC1LoggerForWhat.Elastic, "open and read the file");
                    using var fs = File.Open(pathTmpFile, FileMode.OpenOrCreate);
                    using var ms = new MemoryStream();
                    // Decrypts io.Streams.
                    FcEncryptor.DecryptStream(fs, ms);
                    ms.Seek(0, SeekOrigin.Begin);
                    CurrentUser = JsonConvert.DeserializeObject<User>(Encoding.UTF8.GetString(ms.ToArray()));
                    _fc1Logger.Information(FC1LoggerForWhat.Elastic, "found user " + CurrentUser.Name);

                    // A stored session is kept only if it has a refresh token and was active. It
                    // is refreshed against its saved data center, then saved again with the new
                    // tokens.
                    if (!string.IsNullOrEmpty(CurrentUser.RefreshToken) && CurrentUser.IsActive)
                    {
                        await Refresh();
                        Save();
                    }
                    else
                    {
                        _fc1Logger.Information(FC1LoggerForWhat.Elastic, "user is not active or has no token active");
                        // Otherwise the stored session is dropped, and Save runs with a fresh
                        // user.
                        InitCurrentUser();
                        Save();
                    }
                }
                catch (Exception ex)
                {
                    // Any failure in this block, including decryption, bad JSON or a refresh
                    // rethrown by Refresh, resets the in-memory user before Save.
                    _fc1Logger.Error(FC1LoggerForWhat.Elastic, ex, "error while using the file");
                    InitCurrentUser();
                    Save();
                }
            }
            else
            {
                _fc1Logger.Information(FC1LoggerForWhat.Elastic, "file not exist");
            }
        }

        public async Task Refresh()
        {
            _fc1Logger.Information(FC1LoggerForWhat.Elastic, "Refresh user token");
            // The saved data center selects the plugin context's environment before RefreshToken
            // reads the Auth0 domain; any value other than the three listed leaves it unchanged.
            string dataCenter = CurrentUser.DataCenter;
            SetUserDataCenter(dataCenter);

            switch (dataCenter)
            {
                case "sandbox":
                    _pluginContextService.SetDataCenter(Models.Models.Enums.Environment.Sandbox);
                    break;
                case "staging":
                    _pluginContextService.SetDataCenter(Models.Models.Enums.Environment.Staging);
                    break;
                case "production":
                    _pluginContextService.SetDataCenter(Models.Models.Enums.Environment.Production);
                    break;
            }

            try
            {
                await RefreshToken();
            }
            catch (Exception ex)
            {
                // Logged and rethrown, so Load's catch resets the session when the refresh fails.
                _fc1Logger.Error(FC1LoggerForWhat.Elastic, ex, "token cannot be refreshed");
                throw;
            }
        }

        public async Task GetUserInfo()
        {
            _fc1Logger.Information(FC1LoggerForWhat.Elastic, "get fc user infos");
            // A null result leaves CurrentUser unchanged; otherwise the listed fields are copied
            // over from the user service.
            var user = await _userService.GetUserInfo(CurrentUser, CurrentUser.FcUserId);
            if (user == null)
            {
                return;
            }

            CurrentUser.Email = user.Email;
            CurrentUser.IsActive = user.IsActive;
            CurrentUser.FcUserId = user.FcUserId;
            CurrentUser.FirstName = user.FirstName;
            CurrentUser.LastName = user.LastName;
            CurrentUser.LegacyId = user.LegacyId;
            // ImageFile is cleared first and set again only when SavePhoto finishes its download.
            CurrentUser.ImageFile = "";
            // SavePhoto returns void and is not awaited, so GetUserInfo can return before
            // ImageFile is set, and errors in the download stay inside SavePhoto.
            SavePhoto(user.MediaResource);
        }

        private async void SavePhoto(MediaResource photo)
        {
            _fc1Logger.Information(FC1LoggerForWhat.Elastic, "save photo");
            try
            {
                var currentPhoto = GetTmpPhotoPath();
                // The previous photo is deleted first, so a user without a photo ends with no
                // photo file.
                File.Delete(currentPhoto);
                if (photo == null || string.IsNullOrEmpty(photo.FileName))
                {
                    return;
                }

                // The image is fetched with the current access token and written to the fixed
                // photo path.
                await _mediaService.GetImage(photo, CurrentUser.AccessToken, currentPhoto, true, false, "", true, "?quality=Thumbnail");
                CurrentUser.ImageFile = currentPhoto;
            }
            catch
            {
            }
        }

        public async Task AutoLogin()
        {
            _fc1Logger.Information(FC1LoggerForWhat.Elastic, "Begin AutoLogin");
            // The user is reset first so that, when no stored file exists, the result is an empty
            // session rather than the previous one.
            InitCurrentUser();
            await Load();
            _fc1Logger.Information(FC1LoggerForWhat.Elastic, "End AutoLogin");
        }

        public void Logout()
        {
            _fc1Logger.Information(FC1LoggerForWhat.Elastic, "logout");
            // Revocation reads CurrentUser's refresh token, so it must run before InitCurrentUser
            // replaces the user.
            RevokeToken();
            InitCurrentUser();
            // Save then replaces the stored session with the empty one.
            Save();
        }
    }
}
