using AutoMapper;
using ZENVERO.BusinessLogic.Services.Interfaces;
using ZENVERO.Models.Dtos;
using ZENVERO.Models.Dtos.Requests;
using ZENVERO.Models.Models;
using IO = System.IO;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Newtonsoft.Json;
using System.IO;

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
        /// Compared against lower-cased extensions that include the leading dot.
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

        public void MoveTo(Plan plan, Folder newParent)
        {
            _fc1logger.Information(FC1LoggerForWhat.Elastic, $"PlanService/MoveTo for {plan.Id} in {newParent?.Id}");
            // Throws when the plan is not in its current parent's list, before it is added to the
            // new folder.
            if (!plan.Parent.Locations.Remove(plan))
            {
                throw new KeyNotFoundException();
            }
            _folderService.AddPlan(newParent, plan);
        }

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

        public void AddLayer(Plan plan, string name, FileInfo file)
        {
            Plan layer = new Plan();
            layer.FileInfo = file;
            layer.Name = name;
            layer.PlanParent = plan;
            plan.Layers.Add(layer);
        }

        /// <summary>
        /// Soft delete: the layer stays in the list and is only stamped with the local time.
        /// </summary>
        public void RemoveLayer(Plan layer)
        {
            layer.DeletedAt = DateTime.Now;
        }

        /// <summary>
        /// Returns null when the response is a non-OK success code; HTTP errors surface as
        /// WebException from GetResponse.
        /// </summary>
        public Plan GetPlan(Project project, Guid planId, string token)
        {
            _fc1logger.Information(FC1LoggerForWhat.Elastic, $"PlanService/GetPlan for {planId}");
            Plan plan = null;
            string projectId = project.Id;
            var endPoint = string.Format(_pluginContextService.GetAPiEndPoint("apiGetPlanEndPoint"), projectId, planId);
            var request = _readDataFromMicroServices.CreateWebRequest(endPoint, "GET", token, null);
            try
            {
                using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                {
                    if (response.StatusCode == HttpStatusCode.OK)
                    {
                        // Read response
                        var stream = response.GetResponseStream();
                        var reader = new StreamReader(stream);
                        var jsonResult = reader.ReadToEnd();
                        PlanDto planDto = JsonConvert.DeserializeObject<PlanDto>(jsonResult);
                        plan = _mapper.Map<Plan>(planDto);
                        _fc1logger.Information(FC1LoggerForWhat.Elastic, $"PlanService/GetPlan found {plan.Id}");
                    }
                }
            }
            catch
            {
                throw;
            }
            finally
            {
                // Abort runs after the response has been disposed and releases the request whether
                // or not the call succeeded.
                request.Abort();
            }

            return plan;
        }
        /// <summary>
        /// Returns a new Plan instance built from the server response; callers must use the return
        /// value rather than the object they passed in.
        /// </summary>
        public Plan ReorderPlanSave(Project project, Plan plan, string token)
        {
            plan = ModifyPlanHeaderSave(project, plan, token, null, plan.Order);
            return plan;
        }

        private Models.Dtos.Requests.PlanUploadDto CreateDtoForRenameOrReorder(Project project, Plan plan, string token, bool forRename)
        {
            Plan currentPlan = GetPlan(project, plan.Id, token);
            // creer le DTO à envoyer qui est basé sur les informations de currentPlan pour être sur de ne pas modifier
            // plus d'informations que nécessaire.
            PlanUploadDto dto = new PlanUploadDto()
            {
                MediaResource = new MediaAttachDto(),
                MetaData = currentPlan.MetaData,
                Name = currentPlan.Name,
                Order = currentPlan.Order,
                PlanType = currentPlan.PlanType,
                QrCode = currentPlan.QrCode,
                FolderId = null
            };
            // The converted media, when present, takes precedence over the original upload; the
            // same id is sent as both Id and RootId.
            if (currentPlan.ConvertedMediaResource != null)
            {
                dto.MediaResource.Id = currentPlan.ConvertedMediaResource.Id;
                dto.MediaResource.RootId = currentPlan.ConvertedMediaResource.Id;
                dto.MediaResource.Label = currentPlan.ConvertedMediaResource.Label;
            }
            else
            {
                dto.MediaResource.Id = currentPlan.MediaResource.Id;
                dto.MediaResource.RootId = currentPlan.MediaResource.Id;
                dto.MediaResource.Label = currentPlan.MediaResource.Label;
            }
            // A null label falls back to the plan name taken from the server copy, not the
            // caller's new name.
            if (dto.MediaResource.Label == null)
            {
                dto.MediaResource.Label = dto.Name;
            }
            // FolderId stays null when the plan sits directly under the project root; the server
            // treats that as a root-level plan.
            if (plan.Parent.Id != project.Root.Id)
            {
                dto.FolderId = plan.Parent.Id.ToString();
            }
            // The thumbnail reuses the media label so both attachments carry the same label.
            if (currentPlan.ThumbNail != null)
            {
                dto.ThumbNail = new MediaAttachDto()
                {
                    Id = currentPlan.ThumbNail.Id,
                    RootId = currentPlan.ThumbNail.Id,
                    Label = dto.MediaResource.Label
                };
            }
            return dto;
        }
        public void RenamePlanSave(Project project, Plan plan, string token)
        {
            ModifyPlanHeaderSave(project, plan, token, plan.Name, null);
        }

        /// <summary>
        /// Either newName or newOrder is meant to be set; a null or empty name and a null order
        /// leave the server's values unchanged.
        /// </summary>
        private Plan ModifyPlanHeaderSave(Project project, Plan plan, string token, string? newName, decimal? newOrder)
        {
            _fc1logger.Information(FC1LoggerForWhat.Elastic, $"PlanService/ModifyPlanHeaderSave for {plan.Id} name={newName} order={newOrder}");
            string projectId = project.Id;

            var dto = CreateDtoForRenameOrReorder(project, plan, token, true);

            // The name written is always plan.Name; newName only decides whether the name is
            // applied.
            if (!string.IsNullOrEmpty(newName))
            {
                dto.Name = plan.Name;
            }
            // newOrder != null and HasValue are the same test on a nullable decimal.
            if (newOrder != null && newOrder.HasValue)
            {
                dto.Order = newOrder.Value;
            }

            var endPoint = string.Format(_pluginContextService.GetAPiEndPoint("apiChangePlanChunkEndPoint"), projectId, plan.Id);
            var request = _readDataFromMicroServices.CreateWebRequest(endPoint, "PUT", token, dto);

            // Any non-success status makes GetResponse throw a WebException, so the else branch
            // only runs for other 2xx or 3xx codes; it expects a BackEndError JSON body.
            using (HttpWebResponse response = request.GetResponse() as HttpWebResponse)
            {
                if (response.StatusCode == HttpStatusCode.OK)
                {
                    // Read response
                    var stream = response.GetResponseStream();
                    var reader = new StreamReader(stream);
                    var jsonResult = reader.ReadToEnd();
                    PlanDto planDto = JsonConvert.DeserializeObject<PlanDto>(jsonResult);
                    Plan newPlan = _mapper.Map<Plan>(planDto);
                    // The mapped result has no parent link from the server, so the caller's Parent
                    // is carried over before the local reference is replaced.
                    newPlan.Parent = plan.Parent;
                    plan = newPlan;
                    _fc1logger.Information(FC1LoggerForWhat.Elastic, $"PlanService/ModifyPlanHeaderSave result for {plan.Id} name={plan.Name} order={plan.Order}");
                }
                else
                {
                    string message = JsonConvert.DeserializeObject<BackEndError>(new StreamReader(response.GetResponseStream()).ReadToEnd()).Message;
                    throw new Exception(message);
                }
            }

            return plan;
        }

        public void AttachImagePlanSave(string projectId, Plan plan, string fileName, string imageMime, string imageFileName, string token)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Does nothing when the plan has no media attached; only the main media id is detached,
        /// not the thumbnail.
        /// </summary>
        public void DetachImagePlanSave(string projectId, Plan plan, string token)
        {
            if (plan.MediaResource == null)
            {
                return;
            }
            DetachMediaDto dto = new DetachMediaDto();
            dto.MediaIds = new List<string>();
            dto.MediaIds.Add(plan.MediaResource.Id);

            var endPoint = string.Format(_pluginContextService.GetAPiEndPoint("apiDetachImagePlanEndPoint"), projectId);
            var request = _readDataFromMicroServices.CreateWebRequest(endPoint, "POST", token, dto);
            try
            {
                using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                {
                    if (response.StatusCode == HttpStatusCode.OK)
                    {
                    }
                    else
                        throw new Exception("Write Error in DetachImageFolderSave parent");

                }
            }
            catch (Exception ex)
            {
                throw new Exception("Write Error in DetachImageFolderSave parent", ex);
            }
            finally
            {
                request.Abort();
            }
        }

        /// <summary>
        /// A null parent sends a null ParentId, which moves the plans to the project root. The
        /// returned list holds freshly mapped plans without Parent set.
        /// </summary>
        public List<Plan> MoveToFolderSave(string projectId, List<Plan> plans, Folder parent, string token)
        {
            _fc1logger.Information(FC1LoggerForWhat.Elastic, $"PlanService/MoveToFolderSave for {plans.Count} plans in {parent?.Id}");
            List<Plan> newPlans = new List<Plan>();
            PlanMoveDto dto = new PlanMoveDto();
            if (parent == null)
            {
                dto.ParentId = null;
            }
            else
                dto.ParentId = parent.Id.ToString();

            dto.ChildIds = new List<string>();
            foreach (var plan in plans)
            {
                dto.ChildIds.Add(plan.Id.ToString());
            }

            var endPoint = string.Format(_pluginContextService.GetAPiEndPoint("apiMovePlanEndPoint"), projectId);
            var request = _readDataFromMicroServices.CreateWebRequest(endPoint, "POST", token, dto);

            try
            {
                using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                {
                    if (response.StatusCode == HttpStatusCode.OK)
                    {
                        // Read response
                        var stream = response.GetResponseStream();
                        var reader = new StreamReader(stream);
                        var jsonResult = reader.ReadToEnd();
                        List<PlanDto> planDtos = JsonConvert.DeserializeObject<List<PlanDto>>(jsonResult);
                        newPlans.AddRange(planDtos.Select(dto => _mapper.Map<Plan>(dto)));
                        // Disposing here is harmless; the using block disposes the response again
                        // on exit.
                        response.Dispose();
                        _fc1logger.Information(FC1LoggerForWhat.Elastic, $"PlanService/MoveToFolderSave result {newPlans.Count} plans");
                    }
                }
            }
            finally
            {
                request.Abort();
            }
            return newPlans;
        }

        public void DeletePlanSave(string projectId, Plan plan, string token)
        {
            _fc1logger.Information(FC1LoggerForWhat.Elastic, $"PlanService/DeletePlanSave for {plan.Id}");
            var endPoint = string.Format(_pluginContextService.GetAPiEndPoint("apiDeletePlanEndPoint"), projectId, plan.Id);
            var request = _readDataFromMicroServices.CreateWebRequest(endPoint, "DELETE", token, null);
            try
            {
                using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                {
                    if (response.StatusCode == HttpStatusCode.OK)
                    {
                    }
                    else
                        throw new Exception("Write Error in delete plan");

                }
            }
            catch (Exception ex)
            {
                throw new Exception("Write Error in delete plan", ex);
            }
            finally
            {
                request.Abort();
            }
        }

        /// <summary>
        /// Compares only the subtype after the last '/', so "image/jpeg" and "image/jpg" both
        /// match, in exact lower case only. A null mimeType throws.
        /// </summary>
        private bool isMimeTypeJpg(string mimeType)
        {
            string mime = mimeType.Split('/').Last();
            return (mime == "jpg" || mime == "jpeg");
        }

        /// <summary>
        /// Uploads the file to the media service first because the creation request must reference
        /// the media id.
        /// </summary>
        public async Task<Plan> CreatePlanSaveAsync(string projectId, Plan plan, string token, FileInfo file, string mimeType, bool atRoot)
        {
            _fc1logger.Information(FC1LoggerForWhat.Elastic, $"PlanService/CreatePlanSaveAsync for {plan.Name} in {plan.Parent?.Id}");
            // we can create the plan
            MediaResource mediaResource;

            // et on envoie d'abord le fichier au medias
            mediaResource = await _mediaService.SendMedia(projectId, file.FullName, mimeType, token);

            PlanCreationDto planCreationDto = new PlanCreationDto();
            planCreationDto.Id = plan.Id.ToString();
            planCreationDto.Name = plan.Name;
            planCreationDto.PlanType = plan.PlanType;
            if (plan.BimFileId != null)
            {
                planCreationDto.BimFileId = plan.BimFileId.ToString();
            }
            // atRoot omits FolderId, so the server places the plan under the project root.
            if (!atRoot)
            {
                planCreationDto.FolderId = plan.Parent.Id.ToString();
            }

            planCreationDto.MediaResource = new MediaAttachDto()
            {
                Id = mediaResource.Id,
                Label = plan.Name,
                RootId = mediaResource.Id
            };

            // JPEG images are uploaded a second time as a separate media entry used as the
            // thumbnail.
            if (isMimeTypeJpg(mimeType))
            {
                // upload du thumbnail
                MediaResource thumbNail = await _mediaService.SendMedia(projectId, file.FullName, mimeType, token);
                planCreationDto.ThumbNail = new MediaAttachDto()
                {
                    Id = thumbNail.Id,
                    Label = plan.Name,
                    RootId = thumbNail.Id
                };
            }

            var endPoint = string.Format(_pluginContextService.GetAPiEndPoint("apiCreatePlanChunkEndPoint"), projectId);

            var request = _readDataFromMicroServices.CreateWebRequest(endPoint, "POST", token, planCreationDto);

            string jsonResult = await _readDataFromMicroServices.UseWebResquest(request, HttpStatusCode.OK);
            PlanDto planDto = JsonConvert.DeserializeObject<PlanDto>(jsonResult);

            // The caller's plan is replaced by the server's version, so Parent is not carried over
            // here; CreatePlanAsync adds it to the folder afterwards.
            Plan newPlan = _mapper.Map<Plan>(planDto);
            plan = newPlan;
            plan.FileInfo = file;
            // DownloadedPath points at the source file until the caller copies it into the cache.
            plan.MediaResource.DownloadedPath = file.FullName;

            _fc1logger.Information(FC1LoggerForWhat.Elastic, $"PlanService/CreatePlanSaveAsync result {plan.Id} in {plan.ParentId}");
            return plan;
        }

        /// <summary>
        /// Copy failures are swallowed, so the returned cache path may not exist; the write time is
        /// set to the server date to mark the cached copy as matching that version.
        /// </summary>
        public string CopyFromLocalToCache(string cacheId, string localPath, string subFolder, string mimeType, DateTime webDate)
        {
            string cachePath = _mediaService.GetPathInCache(cacheId, localPath, subFolder, mimeType);
            _fc1logger.Information(FC1LoggerForWhat.Elastic, "PlanService/CopyFromLocalToCache for " + localPath + " to " + cachePath);
            try
            {
                IO.File.Copy(localPath, cachePath, true);
                IO.File.SetLastWriteTime(cachePath, webDate);
            }
            catch
            {
                // silently do nothing
            }

            return cachePath;
        }

        /// <summary>
        /// Server deletion comes first; if it throws, the plan stays in the local tree and on disk.
        /// </summary>
        public void RemoveAll(Project project, Plan plan)
        {
            // supprimer le fichier
            _fc1logger.Information(FC1LoggerForWhat.Elastic, $"PlanService/RemoveAll for {plan.Id}");
            DeletePlanSave(project.Id, plan, _loginService.CurrentUser.AccessToken);
            // supprimer dans la structure
            Remove(plan.Parent, plan);
            // supprimer d'eventuel residus
            if (plan.MediaResource.DownloadedPath != null && File.Exists(plan.MediaResource.DownloadedPath))
            {
                try
                {
                    File.Delete(plan.MediaResource.DownloadedPath);
                }
                catch
                {
                    // silently do nothing
                }
            }
        }

        /// <summary>
        /// Replaces the plan's file: the new media is uploaded, then the plan is PUT with it and
        /// the result is cached locally.
        /// </summary>
        public async Task<Plan> ModifyPlanSaveAsync(Project project, Plan plan, string token, FileInfo file, string mimeType)
        {
            _fc1logger.Information(FC1LoggerForWhat.Elastic, $"PlanService/ModifyPlanSaveAsync for {plan.Id} {file.FullName}");
            // we can create the plan
            string projectId = project.Id;
            MediaResource mediaResource;

            // et on envoie d'abord le fichier au medias
            mediaResource = await _mediaService.SendMedia(projectId, file.FullName, mimeType, token);

            // Only name, type, BIM link, folder and media are sent; other server fields are not
            // copied from the current plan here.
            PlanUploadDto dto = new PlanUploadDto()
            {
                Name = plan.Name,
                PlanType = plan.PlanType
            };
            if (plan.BimFileId != null)
            {
                dto.BimFileId = plan.BimFileId.ToString();
            }
            if (plan.Parent.Id != project.Root.Id)
            {
                dto.FolderId = plan.Parent.Id.ToString();
            }
            dto.MediaResource = new MediaAttachDto()
            {
                Id = mediaResource.Id,
                Label = plan.Name,
                RootId = mediaResource.Id
            };

            if (isMimeTypeJpg(mimeType))
            {
                // upload du thumbnail
                MediaResource thumbNail = await _mediaService.SendMedia(projectId, file.FullName, mimeType, token);
                dto.ThumbNail = new MediaAttachDto()
                {
                    Id = thumbNail.Id,
                    Label = plan.Name,
                    RootId = thumbNail.Id
                };
            }

            var endPoint = string.Format(_pluginContextService.GetAPiEndPoint("apiChangePlanChunkEndPoint"), projectId, plan.Id);
            var request = _readDataFromMicroServices.CreateWebRequest(endPoint, "PUT", token, dto);

            string jsonResult = await _readDataFromMicroServices.UseWebResquest(request, HttpStatusCode.OK);
            PlanDto planDto = JsonConvert.DeserializeObject<PlanDto>(jsonResult);

            Plan newPlan = _mapper.Map<Plan>(planDto);
            newPlan.Parent = plan.Parent;
            plan = newPlan;
            plan.FileInfo = file;
            string localPath = CopyFromLocalToCache(plan.MediaResource.Id, file.FullName, project.Id, plan.MediaResource.MimeType, plan.MediaResource.UpdatedAt);
            plan.MediaResource.DownloadedPath = localPath;

            _fc1logger.Information(FC1LoggerForWhat.Elastic, $"PlanService/ModifyPlanSaveAsync result for {plan.Id} {plan.MediaResource.Id}");

            return plan;
        }

        /// <summary>
        /// Depth-first search through nested folders; returns the first match, or null when no plan
        /// in the subtree has that id.
        /// </summary>
        public Plan GetPlanFromId(Folder folder, Guid id)
        {
            foreach (var location in folder.Locations)
            {
                var plan = location as Plan;
                if (plan != null)
                {
                    if (plan.Id.Equals(id))
                        return plan;
                }
                else
                {
                    var folder2 = location as Folder;
                    if (folder2 != null)
                    {
                        var plan2 = GetPlanFromId(folder2, id);
                        if (plan2 != null)
                            return plan2;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// The plan name is the file name without extension, e.g. "Level 2.pdf" gives "Level 2".
        /// parent must not be null, since its Id is read to decide root placement.
        /// </summary>
        public async Task<Plan> CreatePlanAsync(Project project, Folder parent, FileInfo file, string mime)
        {
            _fc1logger.Information(FC1LoggerForWhat.Elastic, $"PlanService/CreatePlanAsync for {file.FullName} in  {parent?.Id}");
            Plan plan = new Plan()
            {
                Parent = parent,
                Name = Path.GetFileNameWithoutExtension(file.Name)
            };

            plan = await CreatePlanSaveAsync(project.Id, plan, _loginService.CurrentUser.AccessToken, file, mime, plan.Parent.Id == project.Root.Id);
            // The plan is added to the local tree before caching, so a cache failure still leaves
            // it in place.
            _folderService.AddPlan(parent, plan);

            try
            {
                string localPath = CopyFromLocalToCache(plan.MediaResource.Id, file.FullName, project.Id, plan.MediaResource.MimeType, plan.MediaResource.UpdatedAt);
                plan.MediaResource.DownloadedPath = localPath;
            }
            catch
            {
                // silently do nothing
            }
            return plan;
        }

        /// <summary>
        /// Directories are rejected even when their name ends in an allowed extension. Extensions
        /// are lower-cased first, so "A.PDF" passes, while a name without an extension is rejected.
        /// </summary>
        public bool IsUploadAutorized(string fileName)
        {
            if (Directory.Exists(fileName))
            {
                return false;
            }
            string ext = Path.GetExtension(fileName);
            if (!string.IsNullOrEmpty(ext))
            {
                ext = ext.ToLower();
            }
            if (!_autorized.Contains(ext))
            {
                return false;
            }
            return true;
        }
    }
}
