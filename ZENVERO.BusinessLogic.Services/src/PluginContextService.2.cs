/*
 * Resolves the Auth0 settings, API endpoint URLs and web-app links for the current deployment
 * environment, and manages a local temp and cache folder under the user profile. The constructor
 * picks the environment once from the settings' Debug flag, and SetDataCenter can switch it later
 * while also rewriting the two host-fragment fields. Every endpoint and web-link method reads that
 * shared state at call time, so switching the environment changes every URL built afterwards.
 * GetApiEndPoint maps a key to a template that holds a {dataCenterUrl} marker and swaps in the
 * current fragment. The folder methods create their directories on each call, and ClearCache
 * prunes stale cache subfolders.
 */
namespace ZENVERO.BusinessLogic.Services
{
    using ZENVERO.BusinessLogic.Services.Interfaces;
    using ZENVERO.BusinessLogic.Utils.Logging.Output;
    using ZENVERO.BusinessLogic.Utils.Logging.Output.Enum;
    using ZENVERO.BusinessLogic.Utils.Services.Belnovik.Implementations;
    using ZENVERO.BusinessLogic.Utils.Services.Belnovik.Interfaces;
    using ZENVERO.Models.Result;
    using Serilog;
    using System;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using Environment = ZENVERO.Models.Models.Enums.Environment;

    /// <summary>
    /// Environment, dataCenterUrl and dataCenterUrlWeb must stay consistent, and SetDataCenter
    /// keeps them so by setting all three together. Assigning Environment through its public setter
    /// changes the Auth0, token and user-info lookups but leaves both host fragments as they were.
    /// </summary>
    public class PluginContextService : IPluginContextService
    {
        /// <summary>
        /// Drives the switch expressions in the Auth0, token and user-info methods; any value other
        /// than Dev, Stage or Production makes those methods return null.
        /// </summary>
        public Environment Environment { get; set; }
        /// <summary>
        /// Host fragment placed between "api" or "app" and the domain: ".sandbox.", ".staging." or
        /// ".". The empty initial value never lasts past construction, because the constructor
        /// always calls SetDataCenter with Stage or Production.
        /// </summary>
        private string dataCenterUrl = "";

        /// <summary>
        /// Variant of the fragment that includes an "eu" label; among the methods shown, only
        /// GetUrlByWebDataCenter reads it.
        /// </summary>
        private string dataCenterUrlWeb = ".eu.";

        public PluginContextService(ISettingsService settingsService)
        {
            // Debug true gives Stage and false gives Production; Dev is reachable only through a
            // later SetDataCenter(Environment.Dev) call.
            Environment = settingsService.Debug ? Environment.Stage : Environment.Production;
            // Must run here so both fragments match the chosen environment before any URL method
            // is used.
            SetDataCenter(Environment);
        }

        /// <summary>
        /// Deletes each direct subfolder of the cache whose files, searched recursively, all have a
        /// last access time older than 180 days before now. A subfolder with no files at all also
        /// counts as stale and is removed. Files lying directly in the cache root are not touched.
        /// </summary>
        public void ClearCache()
        {
            // GetCachePath creates the folder if needed, so GetDirectories below always gets an
            // existing path.
            string currentCache = GetCachePath();
            var elapsed = TimeSpan.FromDays(180);
            // Example: a subfolder whose most recently accessed file was last read 181 days ago is
            // deleted, while one with any file accessed 179 days ago is kept.
            DateTime limitDate = DateTime.Now - elapsed;
            foreach (string directory in Directory.GetDirectories(currentCache))
            {
                // A failure on one subfolder, such as a locked file or denied access, is swallowed
                // so the loop moves on to the next one; that folder simply stays in place.
                try
                {
                    DirectoryInfo directoryInfo = new DirectoryInfo(directory);
                    // Reloads the cached attributes so the check reflects the file system at this
                    // moment.
                    directoryInfo.Refresh();
                    // Any() stops at the first recently accessed file, so a large fresh folder is
                    // not enumerated in full.
                    if (!directoryInfo.EnumerateFiles("*.*", SearchOption.AllDirectories).Where(fi => fi.LastAccessTime > limitDate).Any())
                    {
                        // The recursive delete removes the whole subtree in one call.
                        Directory.Delete(directory, true);
                    }
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Returns &lt;temp&gt;\Cache and creates it, along with the temp root through GetTempPath,
        /// on every call; CreateDirectory does nothing when the folder already exists.
        /// </summary>
        public string GetCachePath()
        {
            string cachePath = Path.Combine(GetTempPath(), "Cache");
            _ = Directory.CreateDirectory(cachePath);
            return cachePath;
        }

        /// <summary>
        /// Builds the path by hand from the user profile folder rather than through
        /// Path.GetTempPath, giving &lt;profile&gt;\AppData\Local\Temp\ElneRio even when the TEMP
        /// variable points elsewhere.
        /// </summary>
        public string GetTempPath()
        {
            string tempPath = Path.Combine(Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.UserProfile),
                                                        "AppData",
                                                        "Local",
                                                        "Temp"),
                                           "ElneRio");
            // Ensures the folder exists so callers can write into it directly.
            _ = Directory.CreateDirectory(tempPath);
            return tempPath;
        }

        /// <summary>
        /// Sibling of the Cache folder under the same temp root; ClearCache does not look inside
        /// it.
        /// </summary>
        public string GetBrowserTempPath()
        {
            string cachePath = Path.Combine(GetTempPath(), "BrowserCache");
            _ = Directory.CreateDirectory(cachePath);
            return cachePath;
        }

        public string GetAuth0RedirectUrl()
        {
            // Fixed loopback address on port 19405, the same in every environment.
            string redirectUri = "http://localhost:19405/";
            return redirectUri;
        }

        public string GetAuth0RedirectLogoutUrl()
        {
            // The logout callback does not depend on the environment either.
            string redirectUri = "https://belnovik.com/logoutCallback";
            return redirectUri;
        }

        /// <summary>
        /// Tenant domain per environment; returns null for an unmapped Environment value.
        /// </summary>
        public string GetAuth0Domain()
        {
            return Environment switch
            {
                Environment.Dev => "https://belnovik-one-preview.eu.auth0.com",
                Environment.Stage => "https://stage-selsarix-construction-ixmeto.eu.auth0.com",
                Environment.Production => "https://selsarix-construction.eu.auth0.com",
                _ => null,
            };
        }

        public string GetAuth0ClientId()
        {
            // Uses the same environment mapping as GetAuth0Domain and GetAuth0Audience, so adding
            // an environment means extending all three together.
            return Environment switch
            {
                Environment.Dev => "YOUR_AUTH0_CLIENT_ID_DEV",
                Environment.Stage => "YOUR_AUTH0_CLIENT_ID_STAGE",
                Environment.Production => "YOUR_AUTH0_CLIENT_ID_PRODUCTION",
                _ => null,
            };
        }

        public string GetAuth0Audience()
        {
            // Each environment has its own audience value, selected the same way as the domain.
            return Environment switch
            {
                Environment.Dev => "https://auth0.api.preview.belnovik.com",
                Environment.Stage => "https://auth0.api.staging.belnovik.com",
                Environment.Production => "https://auth0.api.belnovik.com",
                _ => null,
            };
        }

        /// <summary>
        /// Maps a lower-case provider name to its Auth0 connection name. Matching is exact and
        /// case-sensitive, so "Google" or any unknown name yields null.
        /// </summary>
        public string GetAuth0Connection(string ssoName)
        {
            return ssoName switch
            {
                "google" => "google-oauth2",
                "apple" => "apple",
                "microsoft" => "windowslive",
                _ => null,
            };
        }

        public string GetAuth0DatabaseConnection()
        {
            // The same database connection name is used for all environments.
            return "Username-Password-Authentication";
        }

        public string GetBelnovikToken()
        {
            // Dev and Stage return the same token value; only Production differs.
            return Environment switch
            {
                Environment.Dev => "YOUR_API_TOKEN_STAGING",
                Environment.Stage => "YOUR_API_TOKEN_STAGING",
                Environment.Production => "YOUR_API_TOKEN_PRODUCTION",
                _ => null,
            };
        }

        /// <summary>
        /// Builds a v1.1 user-info URL on the global host, separate from the v2.3 template behind
        /// apiBelnoVikGetUserAuthenticationInfoEndPoint. The loginName is concatenated verbatim, so
        /// Stage with "abc" gives ".../user-authentication-info/abc/". Dev and Stage share the
        /// staging host.
        /// </summary>
        public string GetUserAuthInfoUrl(string loginName)
        {
            return Environment switch
            {
                Environment.Dev => "https://api.global.staging.belnovik.cloud/api/v1.1/user/user-authentication-info/" + loginName + "/",
                Environment.Stage => "https://api.global.staging.belnovik.cloud/api/v1.1/user/user-authentication-info/" + loginName + "/",
                Environment.Production => "https://api.global.belnovik.cloud/api/v1.1/user/user-authentication-info/" + loginName + "/",
                _ => null,
            };
        }

        /// <summary>
        /// Sets Environment and both host fragments together. For a value outside the three cases
        /// only Environment changes, and the fragments keep their previous values.
        /// </summary>
        public void SetDataCenter(Environment environment)
        {
            Environment = environment;
            switch (environment)
            {
                case Environment.Dev:
                    // With Dev, API URLs resolve to api.sandbox.belnovik.cloud and web-app links
                    // to app.sandbox.belnovik.com.
                    dataCenterUrl = ".sandbox.";
                    dataCenterUrlWeb = ".eu.sandbox.";
                    break;
                case Environment.Stage:
                    dataCenterUrl = ".staging.";
                    dataCenterUrlWeb = ".eu.staging.";
                    break;
                case Environment.Production:
                    // Production uses the bare domain: replacing ".{dataCenterUrl}." with "."
                    // turns "api.{dataCenterUrl}.belnovik.cloud" into "api.belnovik.cloud".
                    dataCenterUrl = ".";
                    dataCenterUrlWeb = ".eu.";
                    break;
            }
        }

        private string GetUrlByDataCenter(string url)
        {
            // Only the exact marker text is replaced, so positional placeholders such as {0} and
            // {1} pass through unchanged.
            return url.Replace(".{dataCenterUrl}.", dataCenterUrl);
        }

        private string GetUrlByWebDataCenter(string url)
        {
            // Same replacement as GetUrlByDataCenter but with the web value, so Stage turns
            // "x.{dataCenterUrl}.y" into "x.eu.staging.y". GetApiEndPoint does not call this
            // method.
            return url.Replace(".{dataCenterUrl}.", dataCenterUrlWeb);
        }

        /// <summary>
        /// Returns the URL template for a key with the environment already substituted, while
        /// placeholders such as {0} and {1} stay in the string for the caller to fill. Keys are
        /// matched exactly and case-sensitively, and an unknown key throws a plain Exception
        /// instead of returning null.
        /// </summary>
        public string GetApiEndPoint(string endPoint)
        {
            // Every case assigns url before its break and the default throws, so this empty
            // initial value is never returned.
            string url = "";

            switch (endPoint)
            {
                // Récupère les informations de l'utilisateur actuellement connecté
                case "apiBelnoVikGetUserEndPoint":
                    url = "https://api.{dataCenterUrl}.belnovik.cloud/api/v2.3/user-infos/";
                    break;

                // Récupère les droits spéciaux de l'utilisateur actuellement connecté
                case "apiBelnoVikGetUserSpecial":
                    url = "https://api.{dataCenterUrl}.belnovik.cloud/api/authorization/special-rights";
                    break;

                // Récupère les informations d'authentification de l'utilisateur actuellement connecté
                case "apiBelnoVikGetUserAuthenticationInfoEndPoint":
                    url = "https://api.{dataCenterUrl}.belnovik.cloud/api/v2.3/user/user-authentication-info/{0}/";
                    break;

                // Récupère les informations de le l'abonement actuel de l'organisation
                case "apiBelnoVikGetOrgaSubscription":
                    url = "https://api.{dataCenterUrl}.belnovik.cloud/api/v1.0/subscriptions/{0}/current";
                    break;

                // ORGANISATIONS

                // Récupère la liste des organisations où l'utilisateur actuellement connecté apparait
                case "apiBelnoVikOrgaEndPoint":
                    url = "https://api.{dataCenterUrl}.belnovik.cloud/api/v1.4/organizations/user_organizations/";
                    break;

                // Récupère les informations propre à une organisation
                case "apiBelnoVikGetOrgaEndPoint":
                    url = "https://api.{dataCenterUrl}.belnovik.cloud/api/v1.4/organizations/";
                    break;

                // Récupère l'arborescence des workspaces et projets
                case "apiGetWorkspacesEndPoint":
                    url = "https://api.{dataCenterUrl}.belnovik.cloud/api/v1.4/organizations/{0}/workspaces/children/{1}";
                    break;

                // FOLDERS

                // Récupère la liste des dossiers de plan
                case "apiGetProjectFoldersEndPoint":
                    url = "https://api.{dataCenterUrl}.belnovik.cloud/api/v1.4/projects/{0}/folders/";
                    break;

                // Met à jour le dossier
                case "apiChangeFolderEndPoint":
                    // Same template as apiDeleteFolderEndPoint, so the returned string alone does
                    // not tell the two apart.
                    url = "https://api.{dataCenterUrl}.belnovik.cloud/api/v1.4/projects/{0}/folders/{1}";
                    break;

                // Récupère un dossier
                case "apiGetFolderEndPoint":
                    // The template already has a query string with with_disabled=true, so any
                    // further parameters must be joined with & rather than ?.
                    url = "https://api.{dataCenterUrl}.belnovik.cloud/api/v1.4/projects/{0}/folders/{1}?with_disabled=true";
                    break;

                // Création d'un dossier
                case "apiCreateFolderEndPoint":
                    url = "https://api.{dataCenterUrl}.belnovik.cloud/api/v1.4/projects/{0}/folders/";
                    break;

                // Differential variant of the folder list endpoint for the same project.
                case "apiCreateFolderEndPointDiff":
                    url = "https://api.{dataCenterUrl}.belnovik.cloud/api/v1.4/projects/{0}/folders/differential";
                    break;

                // Suppression d'un dossier
                case "apiDeleteFolderEndPoint":
                    url = "https://api.{dataCenterUrl}.belnovik.cloud/api/v1.4/projects/{0}/folders/{1}";
                    break;

                // MOVE d'un dossier
                case "apiMoveFolderEndPoint":
                    url = "https://api.{dataCenterUrl}.belnovik.cloud/api/v1.4/projects/{0}/folders/change-parent-folder";
                    break;

                // Dis que le plan n'est plus utilisé par l'image de plan
                case "apiDetachImagePlanEndPoint":
                    url = "https://api.{dataCenterUrl}.belnovik.cloud/api/v1.4/projects/{0}/plans/{1}/detach-media";
                    break;

                // Delete plan
                case "apiDeletePlanEndPoint":
                    // apiDeletePlanEndPoint, apiGetPlanEndPoint and apiChangePlanChunkEndPoint all
                    // resolve to the same template.
                    url = "https://api.{dataCenterUrl}.belnovik.cloud/api/v1.4/projects/{0}/plans/{1}";
                    break;

                // Get plan
                case "apiGetPlanEndPoint":
                    url = "https://api.{dataCenterUrl}.belnovik.cloud/api/v1.4/projects/{0}/plans/{1}";
                    break;

                // Move plan
                case "apiMovePlanEndPoint":
                    url = "https://api.{dataCenterUrl}.belnovik.cloud/api/v1.4/projects/{0}/plans/change-parent-folder";
                    break;

                // Récupère la liste des plans du projet
                case "apiGetProjectPlansEndPoint":
                    url = "https://api.{dataCenterUrl}.belnovik.cloud/api/v1.4/projects/{0}/plans/";
                    break;

                // Récupère la liste des plans du projet
                case "apiGetProjectPlansEndPointdiff":
                    url = "https://api.{dataCenterUrl}.belnovik.cloud/api/v1.4/projects/{0}/plans/differential";
                    break;

                // Crée la morphologie du plan
                case "apiCreatePlanChunkEndPoint":
                    // Same template as apiGetProjectPlansEndPoint.
                    url = "https://api.{dataCenterUrl}.belnovik.cloud/api/v1.4/projects/{0}/plans/";
                    break;

                // Mets à jour la morphologie du plan
                case "apiChangePlanChunkEndPoint":
                    url = "https://api.{dataCenterUrl}.belnovik.cloud/api/v1.4/projects/{0}/plans/{1}";
                    break;

                // Attache un media à un dossier
                case "apiAttachMediaChunkToFolder":
                    url = "https://api.{dataCenterUrl}.belnovik.cloud/api/v1.4/projects/{0}/folders/{1}/attach-media";
                    break;

                // Attache un media Zoning png à un dossier
                case "apiAttachZoningMediaChunkToFolder":
                    url = "https://api.{dataCenterUrl}.belnovik.cloud/api/v1.4/projects/{0}/folders/{1}/attach-zoning-media";
                    break;

                // Attache un media Zoning json à un dossier
                case "apiAttachZoningJsonChunkToFolder":
                    url = "https://api.{dataCenterUrl}.belnovik.cloud/api/v1.4/projects/{0}/folders/{1}/attach-zoning-json-media";
                    break;

                // Envoi à Forge
                case "apiSendToForge":
                    url = "https://api.{dataCenterUrl}.belnovik.cloud/api/v1.4/projects/{0}/folders/{1}/export-zoning";
                    break;

                // Envoi de plans vers BIM
                case "apiSendBimEndPoint":
                    url = "https://api.{dataCenterUrl}.belnovik.cloud/api/v1.4/projects/{0}/plans/bim_upload";
                    break;

                // PROJECTS

                // Récupère les intervenants d'un projet
                case "apiBelnoVikGetProjectUserEndPoint":
                    // Project endpoints use v2.6, while neighbouring keys use v1.4, v1.2 or v2.4,
                    // so API versions are set per key and must be changed one key at a time.
                    url = "https://api.{dataCenterUrl}.belnovik.cloud/api/v2.6/projects/{0}/members/differential";
                    break;

                // Récupère les informations des projets de l'utilisateur actuellement connecté
                case "apiBelnoVikProjectsEndPoint":
                    url = "https://api.{dataCenterUrl}.belnovik.cloud/api/v2.6/projects/filters";
                    break;

                // Récupère les informations d'un projet
                case "apiGetProjectEndPoint":
                    // Has no placeholder and ends with a slash; any project id has to be added
                    // after it.
                    url = "https://api.{dataCenterUrl}.belnovik.cloud/api/v2.6/projects/";
                    break;

                // Récupère la liste des intervenants d'un projet
                case "apiGetProjectCompanies":
                    url = "https://api.{dataCenterUrl}.belnovik.cloud/api/v2.6/projects/{0}/companies/differential/";
                    break;

                // Récupère la liste des status de projet
                case "apiGetProjectStatus":
                    url = "https://api.{dataCenterUrl}.belnovik.cloud/api/v1.4/projects/{0}/statuses/";
                    break;

                // OBSERVATIONS

                // Crée l'objet observation
                case "apiPutObservationsEndPoint":
                    url = "https://api.{dataCenterUrl}.belnovik.cloud/api/v1.4/projects/{0}/observations/{1}";
                    break;

                // Get plan observation
                case "apiGetPlanObservationsEndPoint":
                    url = "https://api.{dataCenterUrl}.belnovik.cloud/api/v1.4/projects/{0}/observations/";
                    break;

                // Récupère la liste des priorités utilisées sur un projet
                case "apiGetProjectObservationPriorities":
                    url = "https://api.{dataCenterUrl}.belnovik.cloud/api/v1.4/projects/{0}/observations-priorities/";
                    break;

                // Récupère la liste des descriptions d'observations utilisées sur un projet
                case "apiGetProjectCommonObservations":
                    url = "https://api.{dataCenterUrl}.belnovik.cloud/api/v1.4/projects/{0}/common-observations/differential/";
                    break;

                // Récupère le prochain status du projet
                case "apiGetProjectNextStatus":
                    url = "https://api.{dataCenterUrl}.belnovik.cloud/api/v1.4/projects/{0}/statuses/{1}/next-statuses";
                    break;

                // Récupère la liste des corps d'états du projet
                case "apiGetProjectTrades":
                    url = "https://api.{dataCenterUrl}.belnovik.cloud/api/v1.4/projects/{0}/trades/";
                    break;

                // Récupère la liste des corps d'états du projet
                case "apiGetProjectModuleTrades":
                    url = "https://api.{dataCenterUrl}.belnovik.cloud/api/v1.4/projects/{0}/trades/filter";
                    break;

                // FORMS

                // Récupère la liste des priorités utilisées sur un projet
                case "apiGetProjectFormInstancePriorities":
                    url = "https://api.{dataCenterUrl}.belnovik.cloud/api/v2.4/projects/{0}/forms-priorities/";
                    break;

                // Récupère la liste des formulaires du projet
                case "apiGetProjectForms":
                    url = "https://api.{dataCenterUrl}.belnovik.cloud/api/v2.4/projects/{0}/forms/differential/";
                    break;

                // Récupère la liste des instances de formulaire du projet
                case "apiGetPlanFormInstanceEndPoint":
                    url = "https://api.{dataCenterUrl}.belnovik.cloud/api/v2.4/projects/{0}/form-instances/differential/";
                    break;

                // DOCUMENTS

                // Récupère les documents
                case "apiGetDocEndPoint":
                    url = "https://api.{dataCenterUrl}.belnovik.cloud/api/v1.2/projects/{0}/documents/{1}";
                    break;

                // Search documents
                case "apiSearchDocEndPoint":
                    url = "https://api.{dataCenterUrl}.belnovik.cloud/api/v1.2/projects/{0}/documents/filter";
                    break;

                // Créé le document
                case "apiCreateDocChunkEndPoint":
                    url = "https://api.{dataCenterUrl}.belnovik.cloud/api/v1.2/projects/{0}/documents/";
                    break;

                // Modifie un document
                case "apiModifyDocChunkEndPoint":
                    url = "https://api.{dataCenterUrl}.belnovik.cloud/api/v1.2/projects/{0}/documents/{1}";
                    break;

                // MEDIAS

                // Téléchargement en une fois
                case "apiUploadMediaFullEndPoint":
                    url = "https://api.{dataCenterUrl}.belnovik.cloud/api/v1.2/projects/{0}/medias/uploads";
                    break;

                // The init template takes only the project id, while append, finalize and abort
                // also need the media id in {1}.
                case "apiUploadMediaChunkInitEndPoint":
                    url = "https://api.{dataCenterUrl}.belnovik.cloud/api/v1.2/projects/{0}/medias/init-upload";
                    break;

                case "apiUploadMediaChunkAppendEndPoint":
                    url = "https://api.{dataCenterUrl}.belnovik.cloud/api/v1.2/projects/{0}/medias/{1}/append-upload";
                    break;

                case "apiUploadMediaChunkEndEndPoint":
                    url = "https://api.{dataCenterUrl}.belnovik.cloud/api/v1.2/projects/{0}/medias/{1}/finalize-upload";
                    break;

                case "apiUploadMediaChunkAbortEndPoint":
                    url = "https://api.{dataCenterUrl}.belnovik.cloud/api/v1.2/projects/{0}/medias/{1}/abort-upload";
                    break;

                case "apiGetModulesEndPoint":
                    url = "https://api.{dataCenterUrl}.belnovik.cloud/api/v2.2/projects/{0}/modules";
                    break;

                case "apiGetModulesEndPointV2":
                    // Carries a fixed with_deleted=false query.
                    url = "https://api.{dataCenterUrl}.belnovik.cloud/api/v1.1/projects/{0}/forms-modules/differential?with_deleted=false";
                    break;

                case "apiGetPhasesEndPoint":
                    url = "https://api.{dataCenterUrl}.belnovik.cloud/api/v1.1/projects/{0}/phases";
                    break;

                case "apiSendLogs":
                    // The logs host differs from the API host because the marker follows an "eu"
                    // label. Production yields cad-logs-service.eu.belnovik.cloud and Stage
                    // cad-logs-service.eu.staging.belnovik.cloud.
                    url = "https://cad-logs-service.eu.{dataCenterUrl}.belnovik.cloud/api/logs";
                    break;

                default:
                    // The message does not include the key that failed to match.
                    throw new Exception("Erreur de endpoint");
            }

            // Single point where the environment fragment is applied to every template above.
            return GetUrlByDataCenter(url);
        }

        // URLs

        public string GetOrganizationUrl(string organizationId)
        {
            return $"https://app{dataCenterUrl}belnovik.com/organizations/{organizationId}/info";
        }

        public string GetProjectWebUrl(string organizationId, string projectId)
        {
            // Uses the singular "organization" path segment, while GetOrganizationUrl and
            // GetProjectCreationUrl use the plural.
            return $"https://app{dataCenterUrl}belnovik.com/organization/{organizationId}/projects/{projectId}/home";
        }

        public string GetProjectCreationUrl(string organizationId)
        {
            return $"https://app{dataCenterUrl}belnovik.com/organizations/{organizationId}/projects";
        }

        public string GetGeneralTermsUrl()
        {
            // The terms and privacy pages sit on the www host and do not vary by environment.
            return $"https://www.belnovik.com/general-terms-of-use";
        }

        public string GetLegalInfoslUrl()
        {
            return $"https://www.belnovik.com/apps-privacy-policy";
        }

        public string GetWebLoginUrl()
        {
            return $"https://app{dataCenterUrl}belnovik.com/login";
        }

        public string GetObservationWebUrl(string organizationId, string projectId, string moduleId, string observationId)
        {
            // Ids are inserted as given, with no encoding.
            return $"https://app{dataCenterUrl}belnovik.com/organization/{organizationId}/projects/{projectId}/observations/module/{moduleId}/observation/{observationId}";
        }

        public string GetFolderWebUrl(string organizationId, string projectId, string folderId)
        {
            return $"https://app{dataCenterUrl}belnovik.com/organization/{organizationId}/projects/{projectId}/plans/folder/{folderId}";
        }

        public string GetProjectDocFolderWebUrl(string organizationId, string projectId, string documentId)
        {
            return $"https://app{dataCenterUrl}belnovik.com/organization/{organizationId}/projects/{projectId}/documents/folder/{documentId}";
        }

        public string GetProjectDocWebUrl(string organizationId, string projectId)
        {
            return $"https://app{dataCenterUrl}belnovik.com/organization/{organizationId}/projects/{projectId}/documents/";
        }

        public string GetFormInstanceWebUrl(string organizationId, string projectId, string moduleId, string formId)
        {
            return $"https://app{dataCenterUrl}belnovik.com/organization/{organizationId}/projects/{projectId}/forms/module/{moduleId}/form/{formId}";
        }

        public string GetPlanWebUrl(string organizationId, string projectId, string folderId, string planId, string planType)
        {
            // planType is lower-cased with the current culture, and a null planType throws
            // NullReferenceException. Example: "PDF" gives a path ending in /plan/{planId}/pdf.
            return $"https://app{dataCenterUrl}belnovik.com/organization/{organizationId}/projects/{projectId}/plans/folder/{folderId}/plan/{planId}/{planType.ToLower()}";
        }

    }
}
