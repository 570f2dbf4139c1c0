/*
 * Works out which backend environment the plugin talks to and builds the URLs, Auth0 settings and
 * local folder paths the rest of the program needs. The constructor picks Staging or Production
 * from the settings' Debug flag and calls SetDataCenter. SetDataCenter stores the environment and
 * two host fragments. The Auth0 getters switch on Environment, while the API and web-app URL
 * builders splice in the stored fragments. API URLs are then passed, with the BackendUrl setting,
 * through UrlUtils.ReplaceHost. Separately, ClearCache, GetCachePath, GetTempPath and
 * GetBrowserTempPath manage folders under the user's local temp directory.
 */
using ZENVERO.BusinessLogic.Utils.Helpers;
using ZENVERO.BusinessLogic.Utils.Services.Belnovik.Interfaces;
using ZENVERO.Models.Models.Enums;
using ZENVERO.BusinessLogic.Services.Interfaces;
using System;
using System.IO;
using System.Linq;

namespace ZENVERO.BusinessLogic.Services
{
    public class PluginContextService : IPluginContextService
    {
        /// <summary>
        /// Has a public setter, but assigning it directly changes only the Auth0 and token getters.
        /// The host fragments used by GetApiEndPoint and the web URLs change only through
        /// SetDataCenter, so use that to switch environments.
        /// </summary>
        public ZENVERO.Models.Models.Enums.Environment Environment { get; set; }
        /// <summary>
        /// Replaces the ".{dataCenterUrl}." marker in API URLs and sits between "app" and the
        /// domain in web-app URLs. It must begin and end with a dot because the marker's own dots
        /// are consumed by the replacement.
        /// </summary>
        private string dataCenterUrl = "";
        /// <summary>
        /// Alternative fragment with an "eu" label. It is read only by GetUrlByWebDataCenter. Its
        /// starting value matches what SetDataCenter assigns for Production.
        /// </summary>
        private string dataCenterUrlWeb = ".eu.";
        private readonly ISettingsService _settingsService;

        public PluginContextService(ISettingsService settingsService)
        {
            _settingsService = settingsService;
            // Sandbox is never chosen here. Debug true gives Staging and false gives Production.
            // SetDataCenter then fills both host fragments, so they are set before any URL is
            // built.
            Environment = settingsService.Debug ? ZENVERO.Models.Models.Enums.Environment.Staging : ZENVERO.Models.Models.Enums.Environment.Production;
            SetDataCenter(Environment);
        }

        /// <summary>
        /// Deletes cache subfolders whose files have all gone unread for 180 days. Only subfolders
        /// of the cache folder are judged; files lying directly in the cache folder are never
        /// deleted here.
        /// </summary>
        public void ClearCache()
        {
            var path = GetCachePath();
            // 180 days, 0 hours, 0 minutes, 0 seconds. Run on the 200th day of a year, limitDate
            // falls on the 20th day of that year.
            var range = new TimeSpan(180, 0, 0, 0);
            var limitDate = DateTime.Now - range;
            var dirs = Directory.GetDirectories(path);
            foreach (var dir in dirs)
            {
                // Errors are swallowed for each folder, so a locked file or denied access skips
                // that folder and the loop moves on to the next.
                try
                {
                    var directoryInfo = new DirectoryInfo(dir);
                    // Reloads the folder's attributes from disk before files are listed.
                    directoryInfo.Refresh();
                    // Searches subfolders too. The query is lazy, so Any() below stops at the
                    // first file accessed after limitDate. A file last read 10 days ago keeps its
                    // whole top-level folder; one read 200 days ago does not count.
                    var files = directoryInfo.EnumerateFiles("*.*", SearchOption.AllDirectories).Where(fi => fi.LastAccessTime > limitDate);
                    // A folder with no files at all also passes this test and is deleted.
                    if (!files.Any())
                    {
                        // Recursive delete: removes the whole subfolder, including nested folders.
                        Directory.Delete(dir, true);
                    }
                }
                catch
                {
                }
            }
        }
        /// <summary>
        /// Relies on GetTempPath to create the parent first. CreateDirectory does nothing when the
        /// folder already exists, so calling this repeatedly is harmless.
        /// </summary>
        public string GetCachePath()
        {
            var cachePath = Path.Combine(GetTempPath(), "Cache");
            Directory.CreateDirectory(cachePath);
            return cachePath;
        }

        public string GetTempPath()
        {
            // Builds <user profile>\AppData\Local\Temp\ElneRio from the user profile folder rather
            // than the TEMP environment variable, so a redirected TEMP setting has no effect.
            var tempPath = Path.Combine(Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.UserProfile), "AppData", "Local", "Temp"), "ElneRio");
            Directory.CreateDirectory(tempPath);
            return tempPath;
        }
        /// <summary>
        /// Sibling of the Cache folder under the same temp root. ClearCache does not touch it.
        /// </summary>
        public string GetBrowserTempPath()
        {
            var path = Path.Combine(GetTempPath(), "BrowserCache");
            Directory.CreateDirectory(path);
            return path;
        }

        /// <summary>
        /// Fixed loopback address and port, the same in every environment.
        /// </summary>
        public string GetAuth0RedirectUrl()
        {
            return "http://localhost:19405/";
        }

        public string GetAuth0RedirectLogoutUrl()
        {
            return "https://vendor-site.example/logoutCallback";
        }

        /// <summary>
        /// Returns null for any Environment value other than the three handled cases. The result
        /// comes from UrlUtils.ReplaceHost, called with the tenant URL and the BackendUrl setting.
        /// </summary>
        public string GetAuth0Domain()
        {
            switch (Environment)
            {
                case ZENVERO.Models.Models.Enums.Environment.Sandbox: return UrlUtils.ReplaceHost("https://preview-tenant.auth0.example", _settingsService.BackendUrl);
                case ZENVERO.Models.Models.Enums.Environment.Staging: return UrlUtils.ReplaceHost("https://staging-tenant.auth0.example", _settingsService.BackendUrl);
                case ZENVERO.Models.Models.Enums.Environment.Production: return UrlUtils.ReplaceHost("https://production-tenant.auth0.example", _settingsService.BackendUrl);
            }
            return null;
        }

        public string GetAuth0ClientId()
        {
            switch (Environment)
            {
                // Each environment has its own client ID.
                case ZENVERO.Models.Models.Enums.Environment.Sandbox: return "YOUR_AUTH0_CLIENT_ID_DEV";
                case ZENVERO.Models.Models.Enums.Environment.Staging: return "YOUR_AUTH0_CLIENT_ID_STAGING";
                case ZENVERO.Models.Models.Enums.Environment.Production: return "YOUR_AUTH0_CLIENT_ID_PRODUCTION";
            }
            return null;
        }

        public string GetAuth0Audience()
        {
            switch (Environment)
            {
                case ZENVERO.Models.Models.Enums.Environment.Sandbox: return "https://auth0.api.preview.vendor-site.example";
                case ZENVERO.Models.Models.Enums.Environment.Staging: return "https://auth0.api.staging.vendor-site.example";
                case ZENVERO.Models.Models.Enums.Environment.Production: return "https://auth0.api.vendor-site.example";
            }
            return null;
        }

        /// <summary>
        /// Maps an SSO provider name to an Auth0 connection name. The match is exact and
        /// case-sensitive, so "Google" or an unknown name gives null.
        /// </summary>
        public string GetAuth0Connection(string ssoName)
        {
            switch (ssoName)
            {
                case "google": return "google-oauth2";
                case "apple": return "apple";
                case "microsoft": return "windowslive";
            }
            return null;
        }

        public string GetAuth0DatabaseConnection()
        {
            return "Username-Password-Authentication";
        }

        public string GetBelnovikToken()
        {
            switch (Environment)
            {
                // Sandbox falls through to Staging and shares its token.
                case ZENVERO.Models.Models.Enums.Environment.Sandbox:
                case ZENVERO.Models.Models.Enums.Environment.Staging: return "YOUR_API_TOKEN_STAGING";
                case ZENVERO.Models.Models.Enums.Environment.Production: return "YOUR_API_TOKEN_PRODUCTION";
            }
            return null;
        }

        /// <summary>
        /// Does not use the data-center fragments. The host is fixed per environment, with Sandbox
        /// sharing the Staging host. loginName is concatenated into the path as-is, without
        /// escaping.
        /// </summary>
        public string GetUserAuthInfoUrl(string loginName)
        {
            switch (Environment)
            {
                case ZENVERO.Models.Models.Enums.Environment.Sandbox:
                case ZENVERO.Models.Models.Enums.Environment.Staging: return UrlUtils.ReplaceHost("https://api.global.staging.cloudapi.example/api/v1.1/user/user-authentication-info/" + loginName + "/", _settingsService.BackendUrl);
                case ZENVERO.Models.Models.Enums.Environment.Production: return UrlUtils.ReplaceHost("https://api.global.cloudapi.example/api/v1.1/user/user-authentication-info/" + loginName + "/", _settingsService.BackendUrl);
            }
            return null;
        }

        /// <summary>
        /// Sets Environment together with both fragments. For a value outside the three cases,
        /// Environment changes but the fragments keep their previous values.
        /// </summary>
        public void SetDataCenter(ZENVERO.Models.Models.Enums.Environment environment)
        {
            Environment = environment;
            switch (environment)
            {
                case ZENVERO.Models.Models.Enums.Environment.Sandbox:
                    dataCenterUrl = ".sandbox.";
                    dataCenterUrlWeb = ".eu.sandbox.";
                    break;
                case ZENVERO.Models.Models.Enums.Environment.Staging:
                    dataCenterUrl = ".staging.";
                    dataCenterUrlWeb = ".eu.staging.";
                    break;
                case ZENVERO.Models.Models.Enums.Environment.Production:
                    dataCenterUrl = ".";
                    dataCenterUrlWeb = ".eu.";
                    break;
            }
        }

        private String GetUrlByDataCenter(string url)
        {
            // Plain string replacement of the literal ".{dataCenterUrl}." including both dots.
            // URLs without that exact text come back unchanged.
            return url.Replace(".{dataCenterUrl}.", dataCenterUrl);
        }

        /// <summary>
        /// Same replacement, but with the fragment that carries the "eu" label.
        /// </summary>
        private String GetUrlByWebDataCenter(string url)
        {
            return url.Replace(".{dataCenterUrl}.", dataCenterUrlWeb);
        }

        /// <summary>
        /// Looks up an endpoint key and returns its URL for the current data center. Keys are
        /// exact, case-sensitive strings, e.g. "apiGetProjectPlansEndPointdiff" with a lowercase
        /// "d". Positional markers such as {0} and {1} are left in the returned string for the
        /// caller to fill.
        /// </summary>
        public string GetApiEndPoint(string endPoint)
        {
            var url = "";
            switch (endPoint)
            {
                case "apiBelnoVikGetUserEndPoint": url = "https://api.{dataCenterUrl}.cloudapi.example/api/v2.3/user-infos/"; break;
                case "apiBelnoVikGetUserSpecial": url = "https://api.{dataCenterUrl}.cloudapi.example/api/authorization/special-rights"; break;

                // The {0} slot takes the login name. The route version here differs from the one
                // in GetUserAuthInfoUrl.
                case "apiBelnoVikGetUserAuthenticationInfoEndPoint": url = "https://api.{dataCenterUrl}.cloudapi.example/api/v2.3/user/user-authentication-info/{0}/"; break;
                case "apiBelnoVikGetOrgaSubscription": url = "https://api.{dataCenterUrl}.cloudapi.example/api/v1.0/subscriptions/{0}/current"; break;
                case "apiBelnoVikOrgaEndPoint": url = "https://api.{dataCenterUrl}.cloudapi.example/api/v1.4/organizations/user_organizations/"; break;
                case "apiBelnoVikGetOrgaEndPoint": url = "https://api.{dataCenterUrl}.cloudapi.example/api/v1.4/organizations/"; break;
                case "apiGetWorkspacesEndPoint": url = "https://api.{dataCenterUrl}.cloudapi.example/api/v1.4/organizations/{0}/workspaces/children/{1}"; break;

                // This key and apiCreateFolderEndPoint resolve to the same URL. Likewise
                // apiChangeFolderEndPoint and apiDeleteFolderEndPoint share one URL.
                case "apiGetProjectFoldersEndPoint": url = "https://api.{dataCenterUrl}.cloudapi.example/api/v1.4/projects/{0}/folders/"; break;
                case "apiChangeFolderEndPoint": url = "https://api.{dataCenterUrl}.cloudapi.example/api/v1.4/projects/{0}/folders/{1}"; break;
                // Carries a fixed query string, so callers must not append another "?".
                case "apiGetFolderEndPoint": url = "https://api.{dataCenterUrl}.cloudapi.example/api/v1.4/projects/{0}/folders/{1}?with_disabled=true"; break;
                case "apiCreateFolderEndPoint": url = "https://api.{dataCenterUrl}.cloudapi.example/api/v1.4/projects/{0}/folders/"; break;
                case "apiCreateFolderEndPointDiff": url = "https://api.{dataCenterUrl}.cloudapi.example/api/v1.4/projects/{0}/folders/differential"; break;
                case "apiDeleteFolderEndPoint": url = "https://api.{dataCenterUrl}.cloudapi.example/api/v1.4/projects/{0}/folders/{1}"; break;
                case "apiMoveFolderEndPoint": url = "https://api.{dataCenterUrl}.cloudapi.example/api/v1.4/projects/{0}/folders/change-parent-folder"; break;
                case "apiDetachImagePlanEndPoint": url = "https://api.{dataCenterUrl}.cloudapi.example/api/v1.4/projects/{0}/plans/{1}/detach-media"; break;

                // apiDeletePlanEndPoint, apiGetPlanEndPoint and apiChangePlanChunkEndPoint all
                // yield the same URL.
                case "apiDeletePlanEndPoint": url = "https://api.{dataCenterUrl}.cloudapi.example/api/v1.4/projects/{0}/plans/{1}"; break;
                case "apiGetPlanEndPoint": url = "https://api.{dataCenterUrl}.cloudapi.example/api/v1.4/projects/{0}/plans/{1}"; break;
                case "apiMovePlanEndPoint": url = "https://api.{dataCenterUrl}.cloudapi.example/api/v1.4/projects/{0}/plans/change-parent-folder"; break;
                case "apiGetProjectPlansEndPoint": url = "https://api.{dataCenterUrl}.cloudapi.example/api/v1.4/projects/{0}/plans/"; break;
                case "apiGetProjectPlansEndPointdiff": url = "https://api.{dataCenterUrl}.cloudapi.example/api/v1.4/projects/{0}/plans/differential"; break;
                case "apiCreatePlanChunkEndPoint": url = "https://api.{dataCenterUrl}.cloudapi.example/api/v1.4/projects/{0}/plans/"; break;
                case "apiChangePlanChunkEndPoint": url = "https://api.{dataCenterUrl}.cloudapi.example/api/v1.4/projects/{0}/plans/{1}"; break;
                case "apiAttachMediaChunkToFolder": url = "https://api.{dataCenterUrl}.cloudapi.example/api/v1.4/projects/{0}/folders/{1}/attach-media"; break;
                case "apiAttachZoningMediaChunkToFolder": url = "https://api.{dataCenterUrl}.cloudapi.example/api/v1.4/projects/{0}/folders/{1}/attach-zoning-media"; break;
                case "apiAttachZoningJsonChunkToFolder": url = "https://api.{dataCenterUrl}.cloudapi.example/api/v1.4/projects/{0}/folders/{1}/attach-zoning-json-media"; break;
                case "apiSendToForge": url = "https://api.{dataCenterUrl}.cloudapi.example/api/v1.4/projects/{0}/folders/{1}/export-zoning"; break;

                case "apiSendBimEndPoint": url = "https://api.{dataCenterUrl}.cloudapi.example/api/v1.4/projects/{0}/plans/bim_upload"; break;

                case "apiBelnoVikGetProjectUserEndPoint": url = "https://api.{dataCenterUrl}.cloudapi.example/api/v2.6/projects/{0}/members/differential"; break;
                case "apiBelnoVikProjectsEndPoint": url = "https://api.{dataCenterUrl}.cloudapi.example/api/v2.6/projects/filters"; break;
                case "apiGetProjectEndPoint": url = "https://api.{dataCenterUrl}.cloudapi.example/api/v2.6/projects/"; break;
                case "apiGetProjectCompanies": url = "https://api.{dataCenterUrl}.cloudapi.example/api/v2.6/projects/{0}/companies/differential/"; break;

                case "apiGetProjectStatus": url = "https://api.{dataCenterUrl}.cloudapi.example/api/v1.4/projects/{0}/statuses/"; break;

                case "apiPutObservationsEndPoint": url = "https://api.{dataCenterUrl}.cloudapi.example/api/v1.4/projects/{0}/observations/{1}"; break;
                case "apiGetPlanObservationsEndPoint": url = "https://api.{dataCenterUrl}.cloudapi.example/api/v1.4/projects/{0}/observations/"; break;
                case "apiGetProjectObservationPriorities": url = "https://api.{dataCenterUrl}.cloudapi.example/api/v1.4/projects/{0}/observations-priorities/"; break;
                case "apiGetProjectCommonObservations": url = "https://api.{dataCenterUrl}.cloudapi.example/api/v1.4/projects/{0}/common-observations/differential/"; break;

                case "apiGetProjectNextStatus": url = "https://api.{dataCenterUrl}.cloudapi.example/api/v1.4/projects/{0}/statuses/{1}/next-statuses"; break;

                case "apiGetProjectTrades": url = "https://api.{dataCenterUrl}.cloudapi.example/api/v1.4/projects/{0}/trades/"; break;
                case "apiGetProjectModuleTrades": url = "https://api.{dataCenterUrl}.cloudapi.example/api/v1.4/projects/{0}/trades/filter"; break;

                case "apiGetProjectFormInstancePriorities": url = "https://api.{dataCenterUrl}.cloudapi.example/api/v2.4/projects/{0}/forms-priorities/"; break;
                case "apiGetProjectForms": url = "https://api.{dataCenterUrl}.cloudapi.example/api/v2.4/projects/{0}/forms/differential/"; break;
                case "apiGetPlanFormInstanceEndPoint": url = "https://api.{dataCenterUrl}.cloudapi.example/api/v2.4/projects/{0}/form-instances/differential/"; break;

                case "apiGetDocEndPoint": url = "https://api.{dataCenterUrl}.cloudapi.example/api/v1.2/projects/{0}/documents/{1}"; break;
                case "apiSearchDocEndPoint": url = "https://api.{dataCenterUrl}.cloudapi.example/api/v1.2/projects/{0}/documents/filter"; break;
                case "apiCreateDocChunkEndPoint": url = "https://api.{dataCenterUrl}.cloudapi.example/api/v1.2/projects/{0}/documents/"; break;
                case "apiModifyDocChunkEndPoint": url = "https://api.{dataCenterUrl}.cloudapi.example/api/v1.2/projects/{0}/documents/{1}"; break;

                // The media keys cover a one-shot upload plus a chunked sequence of init, append,
                // finalize and abort. The append, finalize and abort URLs take the media id in
                // {1}.
                case "apiUploadMediaFullEndPoint": url = "https://api.{dataCenterUrl}.cloudapi.example/api/v1.2/projects/{0}/medias/uploads"; break;
                case "apiUploadMediaChunkInitEndPoint": url = "https://api.{dataCenterUrl}.cloudapi.example/api/v1.2/projects/{0}/medias/init-upload"; break;
                case "apiUploadMediaChunkAppendEndPoint": url = "https://api.{dataCenterUrl}.cloudapi.example/api/v1.2/projects/{0}/medias/{1}/append-upload"; break;
                case "apiUploadMediaChunkEndEndPoint": url = "https://api.{dataCenterUrl}.cloudapi.example/api/v1.2/projects/{0}/medias/{1}/finalize-upload"; break;
                case "apiUploadMediaChunkAbortEndPoint": url = "https://api.{dataCenterUrl}.cloudapi.example/api/v1.2/projects/{0}/medias/{1}/abort-upload"; break;

                case "apiGetModulesEndPoint": url = "https://api.{dataCenterUrl}.cloudapi.example/api/v2.2/projects/{0}/modules"; break;
                // Targets a different route and API version than apiGetModulesEndPoint and carries
                // its own query string.
                case "apiGetModulesEndPointV2": url = "https://api.{dataCenterUrl}.cloudapi.example/api/v1.1/projects/{0}/forms-modules/differential?with_deleted=false"; break;
                case "apiGetPhasesEndPoint": url = "https://api.{dataCenterUrl}.cloudapi.example/api/v1.1/projects/{0}/phases"; break;

                // The marker follows an "eu" label here. Staging gives
                // "cad-logs-service.eu.staging.cloudapi.example" and Production gives
                // "cad-logs-service.eu.cloudapi.example".
                case "apiSendLogs": url = "https://cad-logs-service.eu.{dataCenterUrl}.cloudapi.example/api/logs"; break;

                // An unknown key throws a plain Exception instead of returning null, so a mistyped
                // key fails at the call.
                default: throw new Exception("Erreur de endpoint");
            }
            // The data-center marker is replaced before the result goes to UrlUtils.ReplaceHost
            // with the BackendUrl setting.
            return UrlUtils.ReplaceHost(GetUrlByDataCenter(url), _settingsService.BackendUrl);
        }

        public string GetOrganizationUrl(string organizationId)
        {
            return "https://app" + dataCenterUrl + "webapp.example/organizations/" + organizationId + "/info";
        }

        /// <summary>
        /// Uses "organization" (singular) in the path, while GetOrganizationUrl and
        /// GetProjectCreationUrl use "organizations".
        /// </summary>
        public string GetProjectWebUrl(string organizationId, string projectId)
        {
            return "https://app" + dataCenterUrl + "webapp.example/organization/" + organizationId + "/projects/" + projectId + "/home";
        }

        public string GetProjectCreationUrl(string organizationId)
        {
            return "https://app" + dataCenterUrl + "webapp.example/organizations/" + organizationId + "/projects";
        }

        /// <summary>
        /// Fixed address, the same in every environment.
        /// </summary>
        public string GetGeneralTermsUrl()
        {
            return "https://www.vendor-site.example/general-terms-of-use";
        }

        public string GetLegalInfoslUrl()
        {
            return "https://www.vendor-site.example/apps-privacy-policy";
        }

        /// <summary>
        /// Follows the current data center like the other web-app links.
        /// </summary>
        public string GetWebLoginUrl()
        {
            return "https://app" + dataCenterUrl + "webapp.example/login";
        }

        public string GetObservationWebUrl(string organizationId, string projectId, string moduleId, string observationId)
        {
            return "https://app" + dataCenterUrl + "webapp.example/organization/" + organizationId + "/projects/" + projectId + "/observations/module/" + moduleId + "/observation/" + observationId;
        }

        public string GetFolderWebUrl(string organizationId, string projectId, string folderId)
        {
            return "https://app" + dataCenterUrl + "webapp.example/organization/" + organizationId + "/projects/" + projectId + "/plans/folder/" + folderId;
        }

        public string GetProjectDocFolderWebUrl(string organizationId, string projectId, string documentId)
        {
            return "https://app" + dataCenterUrl + "webapp.example/organization/" + organizationId + "/projects/" + projectId + "/documents/folder/" + documentId;
        }

        /// <summary>
        /// Ends with a trailing slash, unlike GetProjectDocFolderWebUrl, which appends the document
        /// id instead.
        /// </summary>
        public string GetProjectDocWebUrl(string organizationId, string projectId)
        {
            return "https://app" + dataCenterUrl + "webapp.example/organization/" + organizationId + "/projects/" + projectId + "/documents/";
        }

        public string GetFormInstanceWebUrl(string organizationId, string projectId, string moduleId, string formId)
        {
            return "https://app" + dataCenterUrl + "webapp.example/organization/" + organizationId + "/projects/" + projectId + "/forms/module/" + moduleId + "/form/" + formId;
        }

        /// <summary>
        /// planType is lower-cased before it is appended, so "PDF" and "pdf" give the same link. A
        /// null planType throws NullReferenceException.
        /// </summary>
        public string GetPlanWebUrl(string organizationId, string projectId, string folderId, string planId, string planType)
        {
            return "https://app" + dataCenterUrl + "webapp.example/organization/" + organizationId + "/projects/" + projectId + "/plans/folder/" + folderId + "/plan/" + planId + "/" + planType.ToLower();
        }

    }
}
