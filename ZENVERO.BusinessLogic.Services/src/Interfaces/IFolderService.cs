/*
 * Declares the folder-tree contract for a project's folders and plans. One group of members edits
 * the in-memory tree: adding folders and plans, moving, renaming, removing and sorting. Members
 * whose names end in Save take a project or project id, and most of them also take a token. Some
 * of these return tasks. The rest query the tree: lookups by id, plan lists, issue counts returned
 * as tuples of followed and observation counts, cache paths, zoning names and ordering values.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using ZENVERO.Models.Models;
using ZENVERO.Models.Models.Enums;

namespace ZENVERO.BusinessLogic.Services.Interfaces
{
  public interface IFolderService
  {
    Folder AddFolder(Folder parent, string newFolderName);

    void AddFolder(Folder parent, Folder folder);

    void AddPlan(Folder parent, Plan plan);

    List<Plan> AddPlans(Folder parent, List<FileInfo> plans);

    bool Contains(Folder parent, Localisation location);

    void MoveTo(Folder folder, Folder newParent);

    void Rename(Folder folder, string name);

    void Remove(Folder parent, Folder folder);

    void SortByPosition(Folder folder, bool sortNeested = false);

    void RenameFolderSave(Project project, Folder folder, string token);

    void DetachImageFolderSave(string projectId, Folder folder, string token);
    List<Folder> MoveToFolderSave(Project project, List<Folder> folders, Folder parent, string token);

    void DeleteFolderSave(string projectId, Folder folder, string token);

    Folder CreateFolderSave(string projectId, Folder folder, string token, bool AtRoot, Guid? id = null);

    string GetCachePath(string projectCache, Folder folder);

    Folder CreatePartitioning(Plan plan);

    Folder CreateFolder(Project project, Folder folder, string name, Guid? Id = null);

    (int nbFollowed, int nbObs) ComputeNumberOfIssues(Folder folder);

    (int nbFollowed, int nbObs) ComputeNumberOfVisibleIssues(Folder folder);

    Folder GetFolderById(Folder mainFolder, Guid id);
    List<Plan> GetPlans(Folder folder, bool recursive);

    string GetZoningDwgName(Folder folder);

    decimal GetNewOrder(Folder folder, Localisation toBeMoved, Localisation locAfter);

    Folder ReorderFolderSave(Project project, Folder folder, string token);

    Task<Folder> AttachJsonFolderSave(string projectId, Folder folder, string filepath, string token);

    /// <summary>
    /// Unlike the other Attach members, this one takes a whole Project and a zip path but no token.
    /// </summary>
    Task<Folder> AttachZoningFolderChunkSave(Project project, Folder folder, string zipPath);

    Task<Folder> AttachImageFolderSave(string projectId, Folder folder, string filepath, string imageMime, string token);

    Folder GetFolderSave(Project project, Guid folderId, string token);
  }
}
