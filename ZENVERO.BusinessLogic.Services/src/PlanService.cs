/*
 * Keeps an in-memory tree of plans, which live in the Locations of folders, in step with a plan
 * backend reached over HTTP. The local methods only change objects in memory. Each "Save" method
 * looks up a URL template by key from the plugin context, fills it with the project and plan ids,
 * and sends the request built by IReadDataFromMicroServices. It then deserializes the JSON reply
 * into a PlanDto and maps that to a fresh Plan with AutoMapper. Creating or modifying a plan first
 * uploads the file through the media service, attaches the returned media ids, and then copies the
 * file into the local cache. Renaming and reordering first fetch the plan's current state from the
 * server, so the PUT resends the fields that are not changing.
 */
using AutoMapper;
using ZENVERO.BusinessLogic.Services.Interfaces;
using ZENVERO.Models.Dtos;
using ZENVERO.Models.Dtos.Requests;
using ZENVERO.Models.Models;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading.Tasks;

namespace ZENVERO.BusinessLogic.Services
{
    public class PlanService : IPlanService
    {
        private readonly IFolderService _folderService;
        private readonly IMapper _mapper;
        private readonly IPluginContextService _pluginContextService;
        private readonly ILoginService _loginService;
        private readonly IMediaService _mediaService;
        private readonly IReadDataFromMicroServices _readDataFromMicroServices;
        private readonly IFC1Logger _fc1logger;
        /// <summary>
        /// Extensions accepted by IsUploadAutorized, matched exactly: lowercase and with the
        /// leading dot.
        /// </summary>
        private string[] _autorized = new string[] { ".dwg", ".pdf", ".png", ".jpg", ".jpeg" };
        public PlanService(IMapper mapper,
            IFolderService folderService,
            IPluginContextService pluginContextService,
            ILoginService loginService,
            IMediaService mediaService,
            IReadDataFromMicroServices readDataFromMicroServices,
            IFC1Logger fC1Logger)
        {
            _folderService = folderService;
            _mapper = mapper;
            _pluginContextService = pluginContextService;
            _loginService = loginService;
            _mediaService = mediaService;
            _readDataFromMicroServices = readDataFromMicroServices;
            _fc1logger = fC1Logger;
        }

        public void AddSourcesFiles(Plan plan, FileInfo file)
        {
            plan.FileInfo = file;
        }

        /// <summary>
        /// Removes the plan from the Locations of its current Parent, then adds it to newParent
        /// through the folder service. If the plan is not found in its parent, KeyNotFoundException
        /// is thrown before newParent is touched.
        /// </summary>
        public void MoveTo(Plan plan, Folder newParent)
        {
            _fc1logger.Information(FC1LoggerForWhat.Elastic, $"PlanService/MoveTo for {plan.Id} in {newParent?.Id}");
            if (plan.Parent.Locations.Remove(plan) == false)
                throw new KeyNotFoundException();
            _folderService.AddPlan(newParent, plan);
        }

        /// <summary>
        /// Only detaches the plan from the given folder in memory; the server is not called and the
        /// removal result is ignored.
        /// </summary>
        public void Remove(Folder parent, Plan plan)
        {
            _fc1logger.Information(FC1LoggerForWhat.Elastic, $"PlanService/remove {plan.Id}");
            parent.Locations.Remove(plan);
        }

        public void Rename(Plan plan, string name)
        {
            _fc1logger.Information(FC1LoggerForWhat.Elastic, $"PlanService/rename for {plan.Id} -> {name}");
            plan.Name = name;
        }

        /// <summary>
        /// The layer is a new Plan that holds the file and points back to the owning plan through
        /// PlanParent.
        /// </summary>
        public void AddLayer(Plan plan, string name, FileInfo file)
        {
            // Cannot share ID between different objects in the backEnd, so we build a fresh Plan
            var newLayer = new Plan
            {
                FileInfo = file,
                Name = name,
                PlanParent = plan
            };
            plan.Layers.Add(newLayer);
        }

        /// <summary>
        /// Marks the layer deleted by setting DeletedAt to local time; the layer stays in its
        /// parent's Layers list.
        /// </summary>
        public void RemoveLayer(Plan layer)
        {
            layer.DeletedAt = DateTime.Now;
        }

        /// <summary>
        /// Returns the server's current copy of a plan mapped to a new Plan object. The result is
        /// null when the response status is not 200; HttpWebRequest also throws WebException for
        /// error statuses. The request is aborted in the finally block on every path.
        /// </summary>
        public Plan GetPlan(Project project, Guid planId, string token)
        {
            _fc1logger.Information(FC1LoggerForWhat.Elastic, $"PlanService/GetPlan for {planId}");
            Plan returnPlan = null;
            var projectId = project.Id;
            var apiGetPlanEndPoint = _pluginContextService.GetApiEndPoint("apiGetPlanEndPoint");
            var requestUrl = string.Format(apiGetPlanEndPoint, projectId, planId);
            var httpWebRequest = _readDataFromMicroServices.CreateWebRequest(requestUrl, "GET", token, null);

            try
            {
                using (var treeLoadGetplanResponse = (HttpWebResponse)httpWebRequest.GetResponse())
                {
                    if (treeLoadGetplanResponse.StatusCode == HttpStatusCode.OK)
                    {
                        var responseString = new StreamReader(treeLoadGetplanResponse.GetResponseStream()).ReadToEnd();
                        var planDto = JsonConvert.DeserializeObject<PlanDto>(responseString);
                        returnPlan = _mapper.Map<Plan>(planDto);
                        _fc1logger.Information(FC1LoggerForWhat.Elastic, $"PlanService/GetPlan found {returnPlan.Id}");
                    }
                }
                return returnPlan;
            }
            finally
            {
                httpWebRequest.Abort();
            }
        }

        /// <summary>
        /// Sends the plan's current Order and no new name, so only the order changes on the server.
        /// Returns the mapped server result.
        /// </summary>
        public Plan ReorderPlanSave(Project project, Plan plan, string token)
        {
            return ModifyPlanHeaderSave(project, plan, token, null, plan.Order);
        }

        /// <summary>
        /// Builds the PUT body for a rename or reorder from the server's copy, not the local one,
        /// so the fields that are not being changed are sent as the server holds them.
        /// </summary>
        private PlanUploadDto CreateDtoForRenameOrReorder(Project project, Plan plan, string token, bool forRename)
        {
            //Must get the thumbNail before
            var cloudPlan = GetPlan(project, plan.Id, token);
            var dtoForRename = new PlanUploadDto()
            {
                MediaResource = new MediaAttachDto(),
                MetaData = cloudPlan.MetaData,
                Name = cloudPlan.Name,
                Order = cloudPlan.Order,

                PlanType = cloudPlan.PlanType,
                QrCode = cloudPlan.QrCode,
                FolderId = null
            };
            // The converted media resource is preferred when the server has one; otherwise the
            // original MediaResource is used. Its Id is used for both Id and RootId.
            if (cloudPlan.ConvertedMediaResource != null)
            {
                dtoForRename.MediaResource.Id = cloudPlan.ConvertedMediaResource.Id;
                dtoForRename.MediaResource.RootId = cloudPlan.ConvertedMediaResource.Id;
                dtoForRename.MediaResource.Label = cloudPlan.ConvertedMediaResource.Label;
            }
            else
            {
                dtoForRename.MediaResource.Id = cloudPlan.MediaResource.Id;
                dtoForRename.MediaResource.RootId = cloudPlan.MediaResource.Id;
                dtoForRename.MediaResource.Label = cloudPlan.MediaResource.Label;
            }

            // A media entry with no label takes the plan's name from the server copy.
            if (dtoForRename.MediaResource.Label == null)
                dtoForRename.MediaResource.Label = dtoForRename.Name;
            // FolderId stays null for plans directly under the project root and is set only for
            // plans inside a subfolder.
            if (plan.Parent.Id != project.Root.Id)
                dtoForRename.FolderId = plan.Parent.Id.ToString();
            // The existing thumbnail is reattached under the same label as the media, so the PUT
            // keeps it.
            if (cloudPlan.ThumbNail != null)
            {
                dtoForRename.ThumbNail = new MediaAttachDto()
                {
                    Id = cloudPlan.ThumbNail.Id,
                    RootId = cloudPlan.ThumbNail.Id,
                    Label = dtoForRename.MediaResource.Label
                };
            }

            return dtoForRename;
        }

        /// <summary>
        /// Passes plan.Name as the new name and no order, so the PUT carries the local name and the
        /// server's current order.
        /// </summary>
        public void RenamePlanSave(Project project, Plan plan, string token)
        {
            ModifyPlanHeaderSave(project, plan, token, plan.Name, null);
        }


        /// <summary>
        /// Works for both rename and reorder. A non-empty newName makes the DTO take plan.Name, and
        /// a non-null newOrder replaces the server's order. For example, ReorderPlanSave with Order
        /// 3.5 sends the server's name and 3.5.
        /// </summary>
        private Plan ModifyPlanHeaderSave(Project project, Plan plan, string token, string newName, decimal? newOrder)
        {
            _fc1logger.Information(FC1LoggerForWhat.Elastic, $"PlanService/ModifyPlanHeaderSave for {plan.Id} name={newName} order={newOrder}");
            var projectId = project.Id;
            var dtoForRename = CreateDtoForRenameOrReorder(project, plan, token, true);
            if (!string.IsNullOrEmpty(newName))
                dtoForRename.Name = plan.Name;
            if (newOrder != null)
                dtoForRename.Order = newOrder.Value;
            var apiChangePlanChunkEndPoint = _pluginContextService.GetApiEndPoint("apiChangePlanChunkEndPoint");
            var urlApiGetLocalisation = string.Format(apiChangePlanChunkEndPoint, projectId, plan.Id);
            var httpWebRequest = _readDataFromMicroServices.CreateWebRequest(urlApiGetLocalisation, "PUT", token, dtoForRename);
            using (var response = httpWebRequest.GetResponse() as HttpWebResponse)
            {
                if (response.StatusCode == HttpStatusCode.OK)
                {
                    var responseString = new StreamReader(response.GetResponseStream()).ReadToEnd();
                    var planDto = JsonConvert.DeserializeObject<PlanDto>(responseString);
                    var etatPlan = _mapper.Map<Plan>(planDto);
                    // The mapped reply gets the local Parent reattached, so the returned plan
                    // still sits in the local tree.
                    etatPlan.Parent = plan.Parent; // for a reorder
                    plan = etatPlan;
                    _fc1logger.Information(FC1LoggerForWhat.Elastic, $"PlanService/ModifyPlanHeaderSave result for {plan.Id} name={plan.Name} order={plan.Order}");
                    return plan;
                }
                else
                {
                    // For a non-200 reply, the body is read as a BackEndError and its Message
                    // becomes the exception text.
                    Models.Dtos.BackEndError backEndError =
                         JsonConvert.DeserializeObject<Models.Dtos.BackEndError>(new StreamReader(response.GetResponseStream()).ReadToEnd());
                    throw new Exception(backEndError.Message);
                }
            }
        }

        public void AttachImagePlanSave(string projectId, Plan plan, string fileName, string imageMime, string imageFileName, string token)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Plans with no MediaResource return at once without calling the server. Otherwise the
        /// plan's single media id is sent in a one-item list.
        /// </summary>
        public void DetachImagePlanSave(string projectId, Plan plan, string token)
        {
            if (plan.MediaResource == null)
                return; // not yet mounted
            var mediasIds = new DetachMediaDto();
            mediasIds.MediaIds = new List<string>();
            mediasIds.MediaIds.Add(plan.MediaResource.Id);

            var apiDetachImagePlanEndPoint = _pluginContextService.GetApiEndPoint("apiDetachImagePlanEndPoint");
            var urlPostFolderApiGetLocalisation = string.Format(apiDetachImagePlanEndPoint, projectId, plan.Id);

            var httpWebRequest = _readDataFromMicroServices.CreateWebRequest(urlPostFolderApiGetLocalisation, "POST", token, mediasIds);

            try
            {
                using (var createPlanResponse = (HttpWebResponse)httpWebRequest.GetResponse())
                {
                    // This exception is also caught below and wrapped, so every failure reaches
                    // the caller as the outer exception with the cause inside.
                    if (createPlanResponse.StatusCode != HttpStatusCode.OK)
                    {
                        throw new Exception("Write Error in DetachImageFolderSave parent");
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception("Write Error in DetachImageFolderSave parent", ex);
            }
            finally
            {
                httpWebRequest.Abort();
            }
        }

        /// <summary>
        /// Moves all the given plans in one POST whose ChildIds lists their ids; two plans give two
        /// ids and one request. A null parent sends a null ParentId. Returns the plans as the
        /// server reports them after the move, or an empty list when the status is not 200. Local
        /// folders are not changed here.
        /// </summary>
        public List<Plan> MoveToFolderSave(string projectId, List<Plan> plans, Folder parent, string token)
        {
            _fc1logger.Information(FC1LoggerForWhat.Elastic, $"PlanService/MoveToFolderSave for {plans.Count} plans in {parent?.Id}");
            var returnPlans = new List<Plan>();
            var parentLocalisationMoveDto = new PlanMoveDto();
            if (parent == null)
                parentLocalisationMoveDto.ParentId = null;
            else
                parentLocalisationMoveDto.ParentId = parent.Id.ToString();
            parentLocalisationMoveDto.ChildIds = new List<string>();

            foreach (var plan in plans)
            {
                parentLocalisationMoveDto.ChildIds.Add(plan.Id.ToString());
            }

            var apiMovePlanEndPoint = _pluginContextService.GetApiEndPoint("apiMovePlanEndPoint");
            var urlPostFolderApiGetLocalisation = string.Format(apiMovePlanEndPoint, projectId);

            var httpWebRequest = _readDataFromMicroServices.CreateWebRequest(urlPostFolderApiGetLocalisation, "POST", token, parentLocalisationMoveDto);
            try
            {
                using (var createFolderResponse = (HttpWebResponse)httpWebRequest.GetResponse())
                {
                    if (createFolderResponse.StatusCode == HttpStatusCode.OK)
                    {
                        var responseString = new StreamReader(createFolderResponse.GetResponseStream()).ReadToEnd();
                        var planDtos = JsonConvert.DeserializeObject<List<PlanDto>>(responseString);
                        returnPlans.AddRange(planDtos.Select(e => _mapper.Map<Plan>(e)));
                        createFolderResponse.Dispose();
                        _fc1logger.Information(FC1LoggerForWhat.Elastic, $"PlanService/MoveToFolderSave result {returnPlans.Count} plans");
                    }
                }
            }
            finally
            {
                httpWebRequest.Abort();
            }
            return returnPlans;
        }

        /// <summary>
        /// Deletes the plan on the server only. Any failure, including a non-200 status, is
        /// rethrown as one wrapped exception, and the request is aborted in the finally block.
        /// </summary>
        public void DeletePlanSave(string projectId, Plan plan, string token)
        {
            _fc1logger.Information(FC1LoggerForWhat.Elastic, $"PlanService/DeletePlanSave for {plan.Id}");
            var apiDeletePlanEndPoint = _pluginContextService.GetApiEndPoint("apiDeletePlanEndPoint");
            var urlPostFolderApiGetLocalisation = string.Format(apiDeletePlanEndPoint, projectId, plan.Id);

            var httpWebRequest = _readDataFromMicroServices.CreateWebRequest(urlPostFolderApiGetLocalisation, "DELETE", token, null);

            try
            {
                using (var createFolderResponse = (HttpWebResponse)httpWebRequest.GetResponse())
                {
                    if (createFolderResponse.StatusCode != HttpStatusCode.OK)
                    {
                        throw new Exception("Write Error in delete plan");
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception("Write Error in delete plan", ex);
            }
            finally
            {
                httpWebRequest.Abort();
            }
        }

        /// <summary>
        /// Compares the part after the last slash: "image/jpeg" gives "jpeg" and true, "image/png"
        /// gives "png" and false.
        /// </summary>
        private bool isMimeTypeJpg(string mimeType) => mimeType.Split('/').Last() is "jpg" or "jpeg";

        /// <summary>
        /// Uploads the file as media first, because its returned id is needed in the creation DTO.
        /// With atRoot set, FolderId is left empty; otherwise it is the local parent's id. The
        /// returned plan is the server's version, not the object passed in.
        /// </summary>
        public async Task<Plan> CreatePlanSaveAsync(string projectId, Plan plan, string token, FileInfo file, string mimeType, bool atRoot = false)
        {
            _fc1logger.Information(FC1LoggerForWhat.Elastic, $"PlanService/CreatePlanSaveAsync for {plan.Name} in {plan.Parent?.Id}");
            var media = await _mediaService.SendMedia(projectId, file.FullName, mimeType, token);
            var plandto = new PlanCreationDto();
            plandto.Id = plan.Id.ToString();
            plandto.Name = plan.Name;
            plandto.PlanType = plan.PlanType;
            if (plan.BimFileId != null)
                plandto.BimFileId = plan.BimFileId.ToString();
            if (!atRoot)
                plandto.FolderId = plan.Parent.Id.ToString();
            plandto.MediaResource = new MediaAttachDto()
            {
                Id = media.Id,
                Label = plan.Name,
                RootId = media.Id
            };
            // For JPEG images the same file is uploaded a second time and attached as the plan's
            // thumbnail.
            if (isMimeTypeJpg(mimeType))
            {
                var thumbnailMedia = await _mediaService.SendMedia(projectId, file.FullName, mimeType, token);
                plandto.ThumbNail = new MediaAttachDto()
                {
                    Id = thumbnailMedia.Id,
                    Label = plan.Name,
                    RootId = thumbnailMedia.Id
                };
            }
            var apiPostPlanChunkEndPoint = _pluginContextService.GetApiEndPoint("apiCreatePlanChunkEndPoint");
            var urlPostFolderApiGetLocalisation = string.Format(apiPostPlanChunkEndPoint, projectId);
            var webRequest = _readDataFromMicroServices.CreateWebRequest(urlPostFolderApiGetLocalisation, "POST", token, plandto);

            var s = await _readDataFromMicroServices.UseWebResquest(webRequest, HttpStatusCode.OK);
            var planDto = JsonConvert.DeserializeObject<PlanDto>(s);

            var newPlan = _mapper.Map<Plan>(planDto);
            // The server copy replaces the local object; FileInfo and DownloadedPath are then set
            // to the original local file. CreatePlanAsync later points DownloadedPath at the
            // cached copy.
            plan = newPlan;
            plan.FileInfo = file;
            plan.MediaResource.DownloadedPath = file.FullName;
            _fc1logger.Information(FC1LoggerForWhat.Elastic, $"PlanService/CreatePlanSaveAsync result {plan.Id} in {plan.ParentId}");
            return plan;
        }

        /// <summary>
        /// Copies the file into the cache path given by the media service, overwriting any earlier
        /// copy. The copy's write time is set to webDate, the server's UpdatedAt in the callers in
        /// this class. Copy errors are ignored, so the cache path is returned even when no file was
        /// written.
        /// </summary>
        public string CopyFromLocalToCache(string cacheId, string localPath, string subFolder, string mimeType, DateTime webDate)
        {
            var cachedPath = _mediaService.GetPathInCache(cacheId, localPath, subFolder, mimeType);
            _fc1logger.Information(FC1LoggerForWhat.Elastic, "PlanService/CopyFromLocalToCache for " + localPath + " to " + cachedPath);

            try
            {
                File.Copy(localPath, cachedPath, true);
                File.SetLastWriteTime(cachedPath, webDate);
            }
            catch
            {
            }
            return cachedPath;
        }

        /// <summary>
        /// The server delete runs first; if it throws, the plan stays in its local folder and its
        /// downloaded file is kept. After that the plan is removed locally, and its downloaded file
        /// is deleted, with delete errors ignored.
        /// </summary>
        public void RemoveAll(Project project, Plan plan)
        {
            _fc1logger.Information(FC1LoggerForWhat.Elastic, $"PlanService/RemoveAll for {plan.Id}");
            DeletePlanSave(project.Id, plan, _loginService.CurrentUser.AccessToken);

            Remove(plan.Parent, plan);
            if (plan.MediaResource?.DownloadedPath != null && File.Exists(plan.MediaResource.DownloadedPath) == true)
                try
                {
                    File.Delete(plan.MediaResource.DownloadedPath);
                }
                catch
                {
                }
        }

        /// <summary>
        /// Replaces a plan's file. The new media is uploaded first, then the plan is PUT with the
        /// new media id and its current name, type, BIM file and folder. The DTO carries no plan
        /// Id; the id goes only in the URL.
        /// </summary>
        public async Task<Plan> ModifyPlanSaveAsync(Project project, Plan plan, string token, FileInfo file, string mimeType)
        {
            _fc1logger.Information(FC1LoggerForWhat.Elastic, $"PlanService/ModifyPlanSaveAsync for {plan.Id} {file.FullName}");
            var projectId = project.Id;
            var media = await _mediaService.SendMedia(projectId, file.FullName, mimeType, token);
            var planModifyDto = new PlanUploadDto() // Cannot put an Id
            {
                Name = plan.Name,
                PlanType = plan.PlanType,
            };
            if (plan.BimFileId != null)
                planModifyDto.BimFileId = plan.BimFileId.ToString();
            // As in the rename DTO, FolderId is set only when the plan is not directly under the
            // project root.
            if (plan.Parent.Id != project.Root.Id)
                planModifyDto.FolderId = plan.Parent.Id.ToString();

            planModifyDto.MediaResource = new MediaAttachDto()
            {
                Id = media.Id,
                Label = plan.Name,
                RootId = media.Id
            };

            if (isMimeTypeJpg(mimeType))
            {
                var thumbnailMedia = await _mediaService.SendMedia(projectId, file.FullName, mimeType, token);
                planModifyDto.ThumbNail = new MediaAttachDto()
                {
                    Id = thumbnailMedia.Id,
                    Label = plan.Name,
                    RootId = thumbnailMedia.Id
                };
            }

            var apiChangePlanChunkEndPoint = _pluginContextService.GetApiEndPoint("apiChangePlanChunkEndPoint");
            var url = string.Format(apiChangePlanChunkEndPoint, projectId, plan.Id);

            var httpWebRequest = _readDataFromMicroServices.CreateWebRequest(url, "PUT", token, planModifyDto);
            var s = await _readDataFromMicroServices.UseWebResquest(httpWebRequest, HttpStatusCode.OK);
            var planDto = JsonConvert.DeserializeObject<PlanDto>(s);
            var newPlan = _mapper.Map<Plan>(planDto);
            // The local Parent is reattached to the mapped reply before it replaces the local
            // object.
            newPlan.Parent = plan.Parent;
            plan = newPlan;

            plan.FileInfo = file;
            // The cached copy is keyed by the new media id and stamped with the server's
            // UpdatedAt. DownloadedPath then points at the cache, not at the source file.
            var localFile = CopyFromLocalToCache(plan.MediaResource.Id, file.FullName, project.Id, plan.MediaResource.MimeType, plan.MediaResource.UpdatedAt);
            plan.MediaResource.DownloadedPath = localFile;
            _fc1logger.Information(FC1LoggerForWhat.Elastic, $"PlanService/ModifyPlanSaveAsync result for {plan.Id} {plan.MediaResource.Id}");
            return plan;
        }

        /// <summary>
        /// Depth-first search through the folder and its subfolders that returns the first plan
        /// whose Id matches, or null if none does. Entries that are neither Plan nor Folder are
        /// skipped.
        /// </summary>
        public Plan GetPlanFromId(Folder folder, Guid id)
        {
            foreach (var e in folder.Locations)
            {
                if (e is Plan plan)
                {
                    if (plan.Id.Equals(id))
                        return plan;
                }
                if (e is Folder folder1)
                {
                    var res = GetPlanFromId(folder1, id);
                    if (res != null)
                        return res;
                }
            }
            return null;
        }

        /// <summary>
        /// Creates a plan from a local file, named after the file without its extension, so
        /// "Level1.pdf" gives "Level1". It is created at root level when parent is the project
        /// root. It uses the current user's access token, adds the server's plan to the parent, and
        /// then caches the file.
        /// </summary>
        public async Task<Plan> CreatePlanAsync(Project project, Folder parent, FileInfo file, string mime)
        {
            _fc1logger.Information(FC1LoggerForWhat.Elastic, $"PlanService/CreatePlanAsync for {file.FullName} in  {parent?.Id}");
            var plan = new Plan()
            {
                Parent = parent,
                Name = Path.GetFileNameWithoutExtension(file.Name),
            };
            plan = await CreatePlanSaveAsync(project.Id, plan, _loginService.CurrentUser.AccessToken, file, mime, parent.Id == project.Root.Id);

            _folderService.AddPlan(parent, plan);

            // Copy In Local Cache
            try
            {
                // Failures here are ignored; the plan is still returned, with DownloadedPath left
                // at the source file set by CreatePlanSaveAsync.
                var localCached = CopyFromLocalToCache(plan.MediaResource.Id, file.FullName, project.Id, plan.MediaResource.MimeType, plan.MediaResource.UpdatedAt);
                plan.MediaResource.DownloadedPath = localCached;
            }
            catch
            {
            }

            return plan;
        }

        /// <summary>
        /// Rejects directories, then checks the lowercased extension against the allowed list.
        /// "PLAN.PDF" gives ".pdf" and is accepted; a name with no extension gives an empty string,
        /// which is not in the list, so it is rejected.
        /// </summary>
        public bool IsUploadAutorized(string fileName)
        {
            if (Directory.Exists(fileName))
                return false;
            string extension = Path.GetExtension(fileName);
            if (!string.IsNullOrEmpty(extension))
                extension = extension.ToLower();
            if (_autorized.Contains(extension) == false)
                return false;
            return true;
        }
    }
}
