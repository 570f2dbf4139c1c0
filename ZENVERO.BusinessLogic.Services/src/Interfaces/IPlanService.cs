/*
 * Declares plan operations of two kinds. One kind takes only model objects, for example moving,
 * renaming or removing a plan and adding layers. The other takes a token, and most of these names
 * end in Save or SaveAsync; they return a Plan or a list of plans where the signature has a
 * result.
 */
using ZENVERO.Models.Models;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace ZENVERO.BusinessLogic.Services.Interfaces
{
    public interface IPlanService
    {
        void AddSourcesFiles(Plan plan, FileInfo file);

        void MoveTo(Plan plan, Folder newParent);
        void Remove(Folder parent, Plan plan);
        void Rename(Plan plan, string name);
        void AddLayer(Plan plan, string name, FileInfo file);
        /// <summary>
        /// Takes the layer itself as a Plan, with no parent argument.
        /// </summary>
        void RemoveLayer(Plan layer);
        void RenamePlanSave(Project project, Plan plan, string token);
        void AttachImagePlanSave(string projectId, Plan plan, string fileName, string imageMime, string imageFileName, string token);

        void DetachImagePlanSave(string projectId, Plan plan, string token);

        List<Plan> MoveToFolderSave(string projectId, List<Plan> plans, Folder parent, string token);

        void DeletePlanSave(string projectId, Plan plan, string token);

        /// <summary>
        /// atRoot defaults to false. The file and its mimeType are passed alongside the plan.
        /// </summary>
        Task<Plan> CreatePlanSaveAsync(string projectId, Plan plan, string token, FileInfo file, string mimeType, bool atRoot = false);

        Plan GetPlanFromId(Folder folder, Guid id);

        Task<Plan> CreatePlanAsync(Project project, Folder parent, FileInfo file, string mime);

        Task<Plan> ModifyPlanSaveAsync(Project project, Plan plan, string token, FileInfo file, string mimeType);

        /// <summary>
        /// Returns a string computed from a cache id, a local path, a subfolder and a mime type,
        /// with webDate passed as a DateTime.
        /// </summary>
        string CopyFromLocalToCache(string cacheId, string localPath, string subFolder, string mimeType, DateTime webDate);
        void RemoveAll(Project project, Plan plan);
        Plan ReorderPlanSave(Project project, Plan plan, string token);
        Plan GetPlan(Project project, Guid planId, string token);
        /// <summary>
        /// Decides from the file name alone.
        /// </summary>
        bool IsUploadAutorized(string fileName);
    }
}
