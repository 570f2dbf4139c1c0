/*
 * Declares the plugin context: temp, cache and browser temp paths and cache clearing, Auth0
 * settings, a token getter, and a data center switch by Environment. It also declares builders
 * that turn organization, project, folder, module and item ids into API and web URLs.
 */
using ZENVERO.Models.Models;
using System;
using Environment = ZENVERO.Models.Models.Enums.Environment;
namespace ZENVERO.BusinessLogic.Services.Interfaces
{
    public interface IPluginContextService
    {
        string GetTempPath();
        string GetCachePath();
        string GetBrowserTempPath();
        void ClearCache();

        string GetAuth0RedirectUrl();

        string GetAuth0RedirectLogoutUrl();

        string GetAuth0Domain();

        string GetAuth0ClientId();

        string GetAuth0Audience();

        /// <summary>
        /// Unlike the other Auth0 getters, this one takes an ssoName argument.
        /// </summary>
        string GetAuth0Connection(string ssoName);

        string GetAuth0DatabaseConnection();
        string GetBelnovikToken();
        string GetUserAuthInfoUrl(string loginName);

        /// <summary>
        /// Takes the model Environment enum through the alias above.
        /// </summary>
        void SetDataCenter(Environment environment);
        string GetApiEndPoint(string endPoint);
        string GetProjectCreationUrl(string organizationId);
        string GetGeneralTermsUrl();
        string GetLegalInfoslUrl();
        string GetWebLoginUrl();
        string GetProjectWebUrl(string organizationId, string projectId);
        string GetOrganizationUrl(string organizationId);
        string GetFolderWebUrl(string organizationId, string projectId, string folderId);
        string GetProjectDocWebUrl(string organizationId, string projectId);
        string GetProjectDocFolderWebUrl(string organizationId, string projectId, string documentId);
        string GetObservationWebUrl(string organizationId, string projectId, string moduleId, string observationId);
        string GetFormInstanceWebUrl(string organizationId, string projectId, string moduleId, string formId);
        /// <summary>
        /// Takes the most ids of any URL builder, plus a planType string.
        /// </summary>
        string GetPlanWebUrl(string organizationId, string projectId, string folderId, string planId, string planType);
    }
}
