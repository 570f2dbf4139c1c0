/*
 * Declares project access: listing an organization's projects, reading one project, fetching
 * folders and plans with a token, and loading locations and items. It also checks zoning locations
 * and zones for refresh warnings. A force-local-plot flag has a setter and a query per project.
 */
using ZENVERO.Models.Models;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace ZENVERO.BusinessLogic.Services.Interfaces
{
    public interface IProjectService
    {
        Task<IEnumerable<Project>> GetAllProjects(Organization organization);
        Project GetProject(string projectId);
        List<Folder> GetProjectFolders(string projectId, string token);
        List<Plan> GetProjectPlans(string projectId, string token);
        /// <summary>
        /// Erase is a nullable bool defaulting to null, so it has three states; noZip defaults to
        /// false.
        /// </summary>
        Task GetLocations(Project project, bool? Erase = null, bool noZip = false);
        string GetCachePath(Project project);
        /// <summary>
        /// existingFolders maps folder Guids to strings and is passed alongside the project.
        /// </summary>
        Task<List<RefreshWarning>> GetLocationsZoningNeedRefresh(Project project, Dictionary<Guid, string> existingFolders);
        Task<List<RefreshFolderWarning>> GetZonesModified(Project project, Folder zoningFolder, bool missingIsNotError, bool ignoreRename = false);
        void ForceLocalPlot(Project project);
        bool IsForceLocalPlot(Project project);
        string ClosedLabel();
        Task GetItems(Project project);
        void UpdateProjectLocations(Project project);
        /// <summary>
        /// initialAcces defaults to true here and in GetProjectFoldersUpdatedList.
        /// </summary>
        List<Plan> GetProjectPlansUpdatedList(string projectId, string token, bool initialAcces = true);
        List<Folder> GetProjectFoldersUpdatedList(string projectId, string token, bool initialAcces = true);
    }
}
