/*
 * Keeps an in-memory tree of folders and plans, where each Folder holds its children in a
 * Locations collection, and mirrors folder changes to a remote HTTP API. The local helpers add,
 * move, sort, search and count items by walking Locations recursively. The methods ending in
 * "Save" build a DTO, send it through IReadDataFromMicroServices to an endpoint URL looked up by
 * key and filled with project and folder ids, then map the JSON reply back into a Folder with
 * AutoMapper. CreateFolder chains both kinds: it checks depth, posts the folder, then attaches the
 * server's copy to the local parent.
 */
using AutoMapper;
using ZENVERO.BusinessLogic.Exceptions;
using ZENVERO.BusinessLogic.Services.Interfaces;
using ZENVERO.Models.Dtos;
using ZENVERO.Models.Dtos.Requests;
using ZENVERO.Models.Models;
using BELNOVIK.Switch.Utils.Extensions;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading.Tasks;

namespace ZENVERO.BusinessLogic.Services
{
    public class FolderService : IFolderService
    {
        private readonly IMapper _mapper;
        private readonly IPluginContextService _pluginContextService;
        private readonly IContextService _contextService;
        private readonly ILoginService _loginService;
        /// <summary>
        /// Builds the HttpWebRequest objects for every call. The attach methods also execute
        /// requests through it, passing the status they expect.
        /// </summary>
        private readonly IReadDataFromMicroServices _readDataFromMicroServices;
        private readonly IMediaService _mediaService;
        private readonly IFC1Logger _fc1Logger;

        public FolderService(IMapper mapper,
                             IPluginContextService pluginContextService,
                             IContextService contextService,
                             ILoginService loginService,
                             IReadDataFromMicroServices readDataFromMicroServices,
                             IMediaService mediaService,
                             IFC1Logger fC1Logger)
        {
            _mapper = mapper;
            _pluginContextService = pluginContextService;
            _contextService = contextService;
            _loginService = loginService;
            _readDataFromMicroServices = readDataFromMicroServices;
            _mediaService = mediaService;
            _fc1Logger = fC1Logger;
        }

        /// <summary>
        /// Creates a folder with only Name set and delegates to the Folder overload. The instance
        /// created here is returned whether or not that overload actually attached it.
        /// </summary>
        public Folder AddFolder(Folder parent, string newFolderName)
        {
            _fc1Logger.Information(FC1LoggerForWhat.Elastic, $"FolderService/AddFolder for {newFolderName}");

            Folder folder = new() { Name = newFolderName };
            AddFolder(parent, folder);
            return folder;
        }

        /// <summary>
        /// A folder is attached only when no item with the same Id and runtime type is already
        /// present. On a duplicate nothing changes, not even folder.Parent. Parent is set before
        /// the add so the back-reference already matches the collection that holds the folder.
        /// </summary>
        public void AddFolder(Folder parent, Folder folder)
        {
            if (!Contains(parent, folder))
            {
                folder.Parent = parent;
                parent.Locations.Add(folder);
            }
        }

        /// <summary>
        /// Same rule as AddFolder, for plans: duplicates by Id and type are skipped and their
        /// Parent is left untouched.
        /// </summary>
        public void AddPlan(Folder parent, Plan plan)
        {
            if (!Contains(parent, plan))
            {
                plan.Parent = parent;
                parent.Locations.Add(plan);
            }
        }

        /// <summary>
        /// Matches on Id plus exact runtime type, so a Folder and a Plan that share an Id do not
        /// count as duplicates. Object references are never compared.
        /// </summary>
        public bool Contains(Folder parent, Localisation location) => parent.Locations.Where(l => l.Id == location.Id && l.GetType() == location.GetType()).Any();

        /// <summary>
        /// Each file becomes a Plan named after the file without its extension, so "level1.pdf"
        /// gives "level1". The returned list holds every plan created here, including any that
        /// AddPlan skipped as duplicates, so its length always equals plans.Count.
        /// </summary>
        public List<Plan> AddPlans(Folder parent, List<FileInfo> plans)
        {
            _fc1Logger.Information(FC1LoggerForWhat.Elastic, $"FolderService/AddPlans for {parent.Name}", [$"{plans.Count} plans"]);

            List<Plan> addedPlans = [];

            foreach (FileInfo fileInfo in plans)
            {
                Plan plan = new Plan { Name = Path.GetFileNameWithoutExtension(fileInfo.Name), FileInfo = fileInfo };
                AddPlan(parent, plan);
                addedPlans.Add(plan);
            }

            return addedPlans;
        }

        /// <summary>
        /// Requires folder.Parent to be set. The folder is removed from its recorded parent before
        /// anything else. If it is not found there, KeyNotFoundException is thrown before newParent
        /// is touched.
        /// </summary>
        public void MoveTo(Folder folder, Folder newParent)
        {
            if (!folder.Parent.Locations.Remove(folder))
            {
                throw new System.Collections.Generic.KeyNotFoundException();
            }

            AddFolder(newParent, folder);
        }

        public void Rename(Folder folder, string name) => folder.Name = name;

        /// <summary>
        /// Only the collection entry is removed; folder.Parent still points at parent afterwards.
        /// </summary>
        public void Remove(Folder parent, Folder folder) => parent.Locations.Remove(folder);

        public string GetZoningDwgName(Folder folder) => folder.Name.CleanFileName() + ".dwg";

        /// <summary>
        /// Assigns a new ObservableCollection built from the sorted items instead of sorting in
        /// place. Code still holding the old collection keeps the old order. OrderBy is stable, so
        /// items with equal Order keep their relative position, and items with a null Order sort
        /// first.
        /// </summary>
        public void SortByPosition(Folder folder, bool sortNeested = false)
        {
            _fc1Logger.Information(FC1LoggerForWhat.Elastic, $"FolderService/SortByPosition for {folder.Name} nested={sortNeested}");

            folder.Locations = new System.Collections.ObjectModel.ObservableCollection<Localisation>(folder.Locations.OrderBy(e => e.Order));

            // Descends depth-first into each subfolder of the already sorted collection, so the
            // whole subtree ends up ordered.
            if (sortNeested)
            {
                foreach (Localisation loc in folder.Locations)
                {
                    if (loc is Folder subFolder)
                    {
                        SortByPosition(subFolder, sortNeested);
                    }
                }
            }
        }

        /// <summary>
        /// Seeds the totals with the folder's own visible counts, then the helper adds the counts
        /// of every descendant. Example: a root with 1 form, holding a subfolder with 2 forms,
        /// which holds a plan with 3 forms, gives 1 + 2 + 3 = 6 forms.
        /// </summary>
        public (int, int) ComputeNumberOfVisibleIssues(Folder folder)
        {
            _fc1Logger.Information(FC1LoggerForWhat.Elastic, $"FolderService/ComputeNumberOfVisibleIssues for {folder.Name}");

            int nbForms = folder.NumberOfVisibleForms;
            int nbObservations = folder.NumberOfVisibleObservations;
            ComputeNumberOfVisibleIssuesRecurs(folder, ref nbForms, ref nbObservations);

            _fc1Logger.Information(FC1LoggerForWhat.Elastic, $"FolderService/ComputeNumberOfVisibleIssues found {nbForms} forms {nbObservations} obs");

            return (nbForms, nbObservations);
        }

        /// <summary>
        /// The ref parameters carry running totals through the recursion. Each item is added once
        /// where it is listed, and then its subfolders are descended into, so nothing is counted
        /// twice.
        /// </summary>
        private void ComputeNumberOfVisibleIssuesRecurs(Folder folder, ref int nbForms, ref int nbObserv)
        {
            _fc1Logger.Information(FC1LoggerForWhat.Elastic, $"FolderService/ComputeNumberOfVisibleIssuesRecurs for {folder.Name}");

            foreach (Localisation loc in folder.Locations)
            {
                nbForms += loc.NumberOfVisibleForms;
                nbObserv += loc.NumberOfVisibleObservations;

                if (loc is Folder subFolder)
                    ComputeNumberOfVisibleIssuesRecurs(subFolder, ref nbForms, ref nbObserv);
            }
        }

        /// <summary>
        /// Same walk as ComputeNumberOfVisibleIssues, but it sums the total form and observation
        /// counts instead of the visible ones.
        /// </summary>
        public (int, int) ComputeNumberOfIssues(Folder folder)
        {
            _fc1Logger.Information(FC1LoggerForWhat.Elastic, $"FolderService/ComputeNumberOfIssues");

            int nbForms = folder.NumberOfForms;
            int nbObservations = folder.NumberOfObservations;
            ComputeNumberOfIssuesRecurs(folder, ref nbForms, ref nbObservations);

            _fc1Logger.Information(FC1LoggerForWhat.Elastic, $"FolderService/ComputeNumberOfIssues found {nbForms} forms {nbObservations} obs");

            return (nbForms, nbObservations);
        }

        private void ComputeNumberOfIssuesRecurs(Folder folder, ref int nbForms, ref int nbObserv)
        {
            _fc1Logger.Information(FC1LoggerForWhat.Elastic, "FolderService/ComputeNumberOfIssuesRecurs");

            foreach (Localisation loc in folder.Locations)
            {
                nbForms += loc.NumberOfForms;
                nbObserv += loc.NumberOfObservations;

                if (loc is Folder subFolder)
                    ComputeNumberOfIssuesRecurs(subFolder, ref nbForms, ref nbObserv);
            }
        }

        /// <summary>
        /// Returns an Order value halfway between locAfter and the item that follows it, so
        /// toBeMoved can sit between them without renumbering. A null locAfter, or one not in
        /// Locations, makes IndexOf return -1, which becomes index 0, so the first item is the
        /// upper bound and the result lands before it. Example: neighbours at 1024 and 2048 give
        /// 1536. Last() throws when Locations is empty.
        /// </summary>
        public decimal GetNewOrder(Folder folder, Localisation toBeMoved, Localisation locAfter)
        {
            _fc1Logger.Information(FC1LoggerForWhat.Elastic, $"FolderService/GetNewOrder for {toBeMoved.Id} in {folder.Id}");

            Localisation nextLocation = null;
            int indexOfL = folder.Locations.IndexOf(locAfter);
            indexOfL++;
            if (indexOfL < folder.Locations.Count)
            {
                nextLocation = folder.Locations[indexOfL];
            }
            // cur stays 0 when locAfter is null or has no Order, which places the result between 0
            // and the upper bound.
            decimal cur = 0;
            if (locAfter != null)
            {
                if (locAfter.Order.HasValue)
                    cur = locAfter.Order.Value;
            }
            // Fallback upper bound, used only when neither the next item nor the last item has an
            // Order.
            decimal next = new decimal(1048576);
            if (nextLocation != null && nextLocation.Order.HasValue)
            {
                next = nextLocation.Order.Value;
            }
            else
            {
                // When there is no usable next item, the bound is the last item's Order rounded
                // down to a multiple of 1024, plus 1024. Example: a last Order of 3000 gives
                // floor(2.93) = 2, so the bound is 3072. With locAfter at 3000 the result is 3036.
                if (folder.Locations.Last().Order.HasValue)
                    next = (Math.Floor(folder.Locations.Last().Order.Value / 1024) + 1) * 1024;
            }

            decimal result = (cur + next) / 2;

            _fc1Logger.Information(FC1LoggerForWhat.Elastic, $"FolderService/GetNewOrder found {result}");

            return result;
        }

        /// <summary>
        /// Returns a subdirectory of projectCache named by the folder Id, creating it first when it
        /// does not exist.
        /// </summary>
        public string GetCachePath(string projectCache, Folder folder)
        {
            var path = Path.Combine(projectCache, folder.Id.ToString());
            if (!Directory.Exists(path))
                Directory.CreateDirectory(path);
            return path;
        }

        /// <summary>
        /// Creates a sibling folder named after the plan, inside the plan's parent. This happens
        /// locally only and nothing is sent to the API.
        /// </summary>
        public Folder CreatePartitioning(Plan plan) => AddFolder(plan.Parent, plan.Name);

        /// <summary>
        /// The depth check runs before any network call, so a refused folder is never created
        /// remotely. For OccupiedSiteRenovation projects, parents at Level 3 or deeper are refused.
        /// A parent whose Id equals the project root's Id counts as the root, and the folder is
        /// then sent with no ParentId. The server's folder replaces newFolder, and AddFolder then
        /// sets its Parent and attaches it locally.
        /// </summary>
        public Folder CreateFolder(Project project, Folder parent, string name, Guid? id = null)
        {
            _fc1Logger.Information(FC1LoggerForWhat.Elastic, $"FolderService/CreateFolder for {name} in {parent.Id}");

            // Check maximum depth for OccupiedSiteRenovation projects
            if (project.IsOccupiedSiteRenovation && parent.Level >= 3)
            {
                throw new FolderMaxDepthException(
                    $"Cannot create folder '{name}': maximum depth reached for OccupiedSiteRenovation project.");
            }

            Folder newFolder = new Folder { Name = name };
            newFolder.Parent = parent;
            bool atRoot = true;
            if (newFolder.Parent.Id != project.Root.Id)
            {
                atRoot = false;
            }
            // Try to save Folder on API
            newFolder = CreateFolderSave(project.Id, newFolder, _loginService.CurrentUser.AccessToken, atRoot, id);

            AddFolder(parent, newFolder);
            return newFolder;
        }

        /// <summary>
        /// Sends a GET and returns null when the status is not 200. Any exception, including a
        /// WebException that GetResponse raises for an error status, is rethrown wrapped as "Error
        /// in read folder". The mapped folder has no Parent set by this method.
        /// </summary>
        public Folder GetFolderSave(Project project, Guid folderId, string token)
        {
            _fc1Logger.Information(FC1LoggerForWhat.Elastic, $"FolderService/GetFolderSave for {folderId}");

            Folder folder = null;
            string currentProjectId = project.Id;

            // Process Location api URL
            var apiURL = string.Format(_pluginContextService.GetApiEndPoint("apiGetFolderEndPoint"), currentProjectId, folderId);
            HttpWebRequest webRequestEnv = _readDataFromMicroServices.CreateWebRequest(apiURL, "GET", token);
            try
            {
                using (HttpWebResponse response = (HttpWebResponse)webRequestEnv.GetResponse())
                {
                    if (response.StatusCode != System.Net.HttpStatusCode.OK)
                    {
                        folder = null;
                    }
                    else
                    {
                        System.IO.StreamReader strReader = new System.IO.StreamReader(response.GetResponseStream());
                        string output = strReader.ReadToEnd();
                        // The body is parsed as a FolderDto and mapped to a new Folder instance
                        // rather than merged into an existing one.
                        FolderDto folderNew = JsonConvert.DeserializeObject<FolderDto>(output);
                        folder = _mapper.Map<Folder>(folderNew);
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception("Error in read folder", ex);
            }
            finally
            {
                webRequestEnv.Abort();
            }

            return folder;
        }

        /// <summary>
        /// Sends a PUT whose body comes from a fresh Folder carrying only the name, so no other
        /// local field is sent. The Id is cleared because the URL already names the folder.
        /// ParentId stays null for a child of the project root, the same root rule CreateFolderSave
        /// uses.
        /// </summary>
        public void RenameFolderSave(Project project, Folder folder, string token)
        {
            _fc1Logger.Information(FC1LoggerForWhat.Elastic, $"FolderService/RenameFolderSave for {folder.Id} {folder.Name}");

            string currentProjectId = project.Id;
            // Put Location api URL
            var apiURL = string.Format(_pluginContextService.GetApiEndPoint("apiChangeFolderEndPoint"), currentProjectId, folder.Id);

            Folder folderChange = new Folder();
            folderChange.Name = folder.Name;
            FolderDto folderDto = _mapper.Map<FolderDto>(folderChange);
            folderDto.Id = null;
            folderDto.ParentId = null;
            if (folder.Parent.Id != project.Root.Id)
            {
                folderDto.ParentId = folder.Parent.Id.ToString();
            }

            HttpWebRequest webRequestWrite = _readDataFromMicroServices.CreateWebRequest(apiURL, "PUT", token, folderDto);
            try
            {
                using (HttpWebResponse response = (HttpWebResponse)webRequestWrite.GetResponse())
                {
                    if (response.StatusCode != System.Net.HttpStatusCode.OK)
                    {
                        // This throw is caught by the catch below, so callers receive an outer
                        // exception with the same message and this one as its inner exception.
                        throw new Exception("Write Error in rename folder");
                    }
                    else
                    {
                        System.IO.StreamReader strReader = new System.IO.StreamReader(response.GetResponseStream());
                        string output = strReader.ReadToEnd();
                        FolderDto ld = JsonConvert.DeserializeObject<FolderDto>(output);
                        var folderResponse = _mapper.Map<Folder>(ld);
                        // The server's reply is mapped and given the local parent, but the folder
                        // passed in is not modified.
                        folderResponse.Parent = folder.Parent;
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception("Write Error in rename folder", ex);
            }
            finally
            {
                webRequestWrite.Abort();
            }
        }

        /// <summary>
        /// Sends the name and Order in a PUT, using the same root ParentId rule as the rename.
        /// There is no catch, so a WebException from GetResponse reaches the caller unwrapped. On a
        /// non-200 status the folder passed in is returned. On success a new mapped instance is
        /// returned, so callers must replace their reference.
        /// </summary>
        public Folder ReorderFolderSave(Project project, Folder folder, string token)
        {
            _fc1Logger.Information(FC1LoggerForWhat.Elastic, $"FolderService/ReorderFolderSave for {folder.Id} {folder.Order}");

            string currentProjectId = project.Id;
            // Put Location api URL
            var apiURL = string.Format(_pluginContextService.GetApiEndPoint("apiChangeFolderEndPoint"), currentProjectId, folder.Id);

            Folder folderChange = new Folder();
            folderChange.Name = folder.Name;
            folderChange.Order = folder.Order;
            FolderDto folderDto = _mapper.Map<FolderDto>(folderChange);
            folderDto.Id = null;
            folderDto.ParentId = null;
            if (folder.Parent.Id != project.Root.Id)
            {
                folderDto.ParentId = folder.Parent.Id.ToString();
            }

            HttpWebRequest webRequestWrite = _readDataFromMicroServices.CreateWebRequest(apiURL, "PUT", token, folderDto);
            try
            {
                using (HttpWebResponse response = (HttpWebResponse)webRequestWrite.GetResponse())
                {
                    if (response.StatusCode == System.Net.HttpStatusCode.OK)
                    {
                        System.IO.StreamReader strReader = new System.IO.StreamReader(response.GetResponseStream());
                        string output = strReader.ReadToEnd();
                        FolderDto folderNew = JsonConvert.DeserializeObject<FolderDto>(output);
                        folder = _mapper.Map<Folder>(folderNew);
                        response.Dispose();
                    }
                }
            }
            finally
            {
                webRequestWrite.Abort();
            }

            return folder;
        }

        public void DetachImageFolderSave(string projectId, Folder folder, string token)
        {
        }

        /// <summary>
        /// Works in two steps. First the zip is uploaded through the media service to obtain a
        /// MediaResource. Then an attach request is posted that references the upload by its id,
        /// used as both Id and RootId, with the folder name as label. The reply becomes a new
        /// Folder, which takes Zoning from the caller's folder. Its ZoningMedia records the local
        /// zip path, which fails if the mapped folder has no ZoningMedia.
        /// </summary>
        public async Task<Folder> AttachZoningFolderChunkSave(Project project, Folder folder, string zipPath)
        {
            _fc1Logger.Information(FC1LoggerForWhat.Elastic, $"FolderService/AttachZoningFolderChunkSave for {folder.Id} {zipPath}");

            MediaResource mr = await _mediaService.SendMedia(project.Id, zipPath, "application/zip", _loginService.CurrentUser.AccessToken);

            // Process Location api URL
            var apiURL = string.Format(_pluginContextService.GetApiEndPoint("apiAttachZoningMediaChunkToFolder"), project.Id, folder.Id);

            FolderAttachDto folderAttachDto = new FolderAttachDto();

            folderAttachDto.MediaResource = new MediaAttachDto() { Id = mr.Id, Label = folder.Name, RootId = mr.Id };

            HttpWebRequest webRequest = _readDataFromMicroServices.CreateWebRequest(apiURL, "POST", _loginService.CurrentUser.AccessToken, folderAttachDto);
            // UseWebResquest receives OK as the expected status and returns the response body as a
            // string.
            string output = await _readDataFromMicroServices.UseWebResquest(webRequest, System.Net.HttpStatusCode.OK);

            FolderDto folderDto = JsonConvert.DeserializeObject<FolderDto>(output);
            Folder f = _mapper.Map<Folder>(folderDto);
            f.Zoning = folder.Zoning;
            folder = f;
            folder.ZoningMedia.DownloadedPath = zipPath;
            return folder;
        }

        /// <summary>
        /// Follows the same upload-then-attach sequence as the zoning zip, but posts a
        /// MediaAttachFolderDto with the caller's MIME type and token instead of the current user's
        /// token. The local file path ends up on the mapped folder's MediaResource.
        /// </summary>
        public async Task<Folder> AttachImageFolderSave(string projectId, Folder folder, string filepath, string imageMime, string token)
        {
            _fc1Logger.Information(FC1LoggerForWhat.Elastic, $"FolderService/AttachImageFolderSave for {folder.Id} {filepath}");

            MediaResource mr = await _mediaService.SendMedia(projectId, filepath, imageMime, token);

            // Process Location api URL
            var apiURL = string.Format(_pluginContextService.GetApiEndPoint("apiAttachMediaChunkToFolder"), projectId, folder.Id);

            MediaAttachFolderDto mediaAttachDto = new MediaAttachFolderDto();

            mediaAttachDto.MediaResource = new MediaAttachDto() { Id = mr.Id, Label = folder.Name, RootId = mr.Id };
            // No thumbnail is sent; only the main media reference is attached.
            mediaAttachDto.ThumbnailResource = null;

            HttpWebRequest webRequest = _readDataFromMicroServices.CreateWebRequest(apiURL, "POST", token, mediaAttachDto);
            string output = await _readDataFromMicroServices.UseWebResquest(webRequest, System.Net.HttpStatusCode.OK);

            FolderDto folderDto = JsonConvert.DeserializeObject<FolderDto>(output);
            Folder f = _mapper.Map<Folder>(folderDto);
            f.Zoning = folder.Zoning;
            folder = f;
            folder.MediaResource.DownloadedPath = filepath;

            return folder;
        }

        /// <summary>
        /// Follows the same upload-then-attach sequence for a JSON file, sent with the
        /// application/json type. The local path is recorded on the mapped folder's ZoningJson.
        /// </summary>
        public async Task<Folder> AttachJsonFolderSave(string projectId, Folder folder, string filepath, string token)
        {
            _fc1Logger.Information(FC1LoggerForWhat.Elastic, $"FolderService/AttachJsonFolderSave for {folder.Id} {filepath}");

            MediaResource mr = await _mediaService.SendMedia(projectId, filepath, "application/json", token);

            // Process Location api URL
            var apiURL = string.Format(_pluginContextService.GetApiEndPoint("apiAttachZoningJsonChunkToFolder"), projectId, folder.Id);

            FolderAttachDto folderAttachDto = new FolderAttachDto();

            folderAttachDto.MediaResource = new MediaAttachDto() { Id = mr.Id, Label = folder.Name, RootId = mr.Id };

            HttpWebRequest webRequest = _readDataFromMicroServices.CreateWebRequest(apiURL, "POST", token, folderAttachDto);
            string output = await _readDataFromMicroServices.UseWebResquest(webRequest, System.Net.HttpStatusCode.OK);

            FolderDto folderDto = JsonConvert.DeserializeObject<FolderDto>(output);

            Folder f = _mapper.Map<Folder>(folderDto);
            f.Zoning = folder.Zoning;
            folder = f;
            folder.ZoningJson.DownloadedPath = filepath;
            return folder;
        }

        /// <summary>
        /// Moves every listed folder in a single POST. A null parent means the project root:
        /// ParentId is sent as null and the depth check is skipped. The local tree is not changed.
        /// The server's folders are returned, or an empty list when the status is not 200.
        /// </summary>
        public List<Folder> MoveToFolderSave(Project project, List<Folder> folders, Folder parent, string token)
        {
            _fc1Logger.Information(FC1LoggerForWhat.Elastic, $"FolderService/MoveToFolderSave for {folders.Count} in {parent?.Id}");

            // Check maximum depth for OccupiedSiteRenovation projects
            if (project.IsOccupiedSiteRenovation && parent != null && parent.Level >= 3)
            {
                throw new FolderMaxDepthException(
                    "Cannot move folder: maximum depth reached for OccupiedSiteRenovation project.");
            }

            List<Folder> newFolders = [];

            LocalisationMoveDto loc = new LocalisationMoveDto();
            if (parent == null)
            {
                loc.ParentId = null;
            }
            else
            {
                loc.ParentId = parent.Id.ToString();
            }
            loc.ChildIds = [];
            // Child ids keep the order of the input list.
            foreach (Folder f in folders)
            {
                loc.ChildIds.Add(f.Id.ToString());
            }

            // Process Location api URL
            var apiURL = string.Format(_pluginContextService.GetApiEndPoint("apiMoveFolderEndPoint"), project.Id);

            HttpWebRequest webRequest = _readDataFromMicroServices.CreateWebRequest(apiURL, "POST", token, loc);
            try
            {
                using (HttpWebResponse response = (HttpWebResponse)webRequest.GetResponse())
                {
                    if (response.StatusCode == System.Net.HttpStatusCode.OK)
                    {
                        System.IO.StreamReader strReader = new System.IO.StreamReader(response.GetResponseStream());
                        string output = strReader.ReadToEnd();
                        List<FolderDto> folderDtos = JsonConvert.DeserializeObject<List<FolderDto>>(output);
                        newFolders.AddRange(folderDtos.Select(e => _mapper.Map<Folder>(e)));
                        response.Dispose();
                    }
                }
            }
            finally
            {
                webRequest.Abort();
            }

            return newFolders;
        }

        /// <summary>
        /// Sends a DELETE. A non-200 status, or any failure during the call, reaches the caller as
        /// "Write Error in delete folder", wrapping the original exception.
        /// </summary>
        public void DeleteFolderSave(string projectId, Folder folder, string token)
        {
            _fc1Logger.Information(FC1LoggerForWhat.Elastic, $"FolderService/DeleteFolderSave for {folder.Id}");

            var apiURL = string.Format(_pluginContextService.GetApiEndPoint("apiDeleteFolderEndPoint"), projectId, folder.Id);

            HttpWebRequest webRequest = _readDataFromMicroServices.CreateWebRequest(apiURL, "DELETE", token);
            try
            {
                using (HttpWebResponse response = (HttpWebResponse)webRequest.GetResponse())
                {
                    if (response.StatusCode != System.Net.HttpStatusCode.OK)
                    {
                        throw new Exception("Write Error in delete folder");
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception("Write Error in delete folder", ex);
            }
            finally
            {
                webRequest.Abort();
            }
        }

        /// <summary>
        /// Maps the whole folder to a DTO, then overrides ParentId. When AtRoot is true it is null
        /// and folder.Parent is never read; otherwise it is the parent's Id. A supplied id is sent
        /// as the folder's Id. On a 200 reply the server's folder is returned; on any other status
        /// the folder passed in comes back unchanged.
        /// </summary>
        public Folder CreateFolderSave(string projectId, Folder folder, string token, bool AtRoot, Guid? id = null)
        {
            _fc1Logger.Information(FC1LoggerForWhat.Elastic, $"FolderService/CreateFolderSave for {folder.Name}");

            // Process Folder api URL
            var apiURL = string.Format(_pluginContextService.GetApiEndPoint("apiCreateFolderEndPoint"), projectId);

            FolderDto folderNew = _mapper.Map<FolderDto>(folder);

            if (AtRoot)
            {
                folderNew.ParentId = null;
            }
            else
            {
                folderNew.ParentId = folder.Parent.Id.ToString();
            }
            if (id != null)
            {
                folderNew.Id = id.ToString();
            }

            HttpWebRequest webRequestEnv = _readDataFromMicroServices.CreateWebRequest(apiURL, "POST", token, folderNew);
            try
            {
                using (HttpWebResponse response = (HttpWebResponse)webRequestEnv.GetResponse())
                {
                    if (response.StatusCode == System.Net.HttpStatusCode.OK)
                    {
                        System.IO.StreamReader strReader = new System.IO.StreamReader(response.GetResponseStream());
                        string output = strReader.ReadToEnd();
                        FolderDto ld = JsonConvert.DeserializeObject<FolderDto>(output);
                        folder = _mapper.Map<Folder>(ld);
                        response.Dispose();
                    }
                }
            }
            finally
            {
                webRequestEnv.Abort();
            }

            return folder;
        }

        /// <summary>
        /// Searches depth-first in list order and returns the first folder whose Id matches. Plans
        /// are skipped. mainFolder's own Id is not compared, and null is returned when no
        /// descendant matches. Example: when a match lies in both the first child's subtree and the
        /// second child, the one in the first child's subtree is returned.
        /// </summary>
        public Folder GetFolderById(Folder mainFolder, Guid id)
        {
            foreach (Localisation f in mainFolder.Locations)
            {
                if (f is Folder folder && folder.Id == id) return folder;

                if (f is Folder f2)
                {
                    Folder f3 = GetFolderById(f2, id);
                    if (f3 != null)
                        return f3;
                }
            }

            return null;
        }

        /// <summary>
        /// Collects plans in Locations order. With recursive set, a subfolder's plans are inserted
        /// at that subfolder's position, so the result follows a depth-first, pre-order walk.
        /// Without it, only direct children are returned.
        /// </summary>
        public List<Plan> GetPlans(Folder folder, bool recursive)
        {
            List<Plan> p = [];

            foreach (Localisation item in folder.Locations)
            {
                if (item is Plan plan)
                {
                    p.Add(plan);
                }
                else if (recursive && item is Folder sfolder)
                {
                    p.AddRange(GetPlans(sfolder, recursive));
                }
            }

            return p;
        }
    }
}
