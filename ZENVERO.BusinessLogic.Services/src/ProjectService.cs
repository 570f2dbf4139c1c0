/*
 * Loads projects and their locations (folders and plans) from remote services through
 * IReadDataFromMicroServices, maps the DTOs to models with AutoMapper, and keeps a per-project
 * disk cache under the documents path in step with the server. Folder and plan lists are read page
 * by page. Their paging cursors live in two static fields: a full read (initialAcces true) resets
 * them, and an incremental read resumes after the last page already seen. GetLocations builds the
 * folder and plan tree under Project.Instance.Root, while UpdateProjectLocations, GetZonesModified
 * and GetItems merge diffs into, or walk through, project.Root. GetZonesModified and
 * GetLocationsZoningNeedRefresh compare server state and local file times to report what changed,
 * for the caller to act on.
 */
using AutoMapper;
using ZENVERO.BusinessLogic.Services.Interfaces;
using ZENVERO.BusinessLogic.Utils.Helpers;
using ZENVERO.Languages.Services.Interfaces;
using ZENVERO.Models.Dtos;
using ZENVERO.Models.Models;
using ZENVERO.Models.Models.Enums;
using BELNOVIK.Switch.Utils;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Caliburn.Micro;

namespace ZENVERO.BusinessLogic.Services
{
    /// <summary>
    /// Holds no per-call state except the two static paging cursors, so calls that read folders or
    /// plans affect each other through those cursors.
    /// </summary>
    public class ProjectService : IProjectService
    {
        private readonly ILoginService _loginService;
        private readonly IMapper _mapper;
        private readonly IOrganizationService _organizationService;
        /// <summary>
        /// Paging cursor for the folder diff endpoint. Because it is static, every instance shares
        /// it. Null or empty means the next request starts without a cursor.
        /// GetProjectFoldersUpdatedList clears it on a full read and stores the server's latest
        /// cursor after every page.
        /// </summary>
        public static string ContinousTokenFolders;
        /// <summary>
        /// Paging cursor for the plan diff endpoint, shared and maintained the same way as
        /// ContinousTokenFolders but only by GetProjectPlansUpdatedList.
        /// </summary>
        public static string ContinousTokenPlans;
        private readonly IUserService _userService;
        private readonly IMediaService _mediaService;
        private readonly IPluginContextService _pluginContextService;
        private readonly IFolderService _folderService;
        private readonly IObservationService _observationService;
        private readonly IFormInstanceService _formInstanceService;
        private readonly IPlanService _planService;
        private readonly IReadDataFromMicroServices _readDataFromMicroServices;
        private readonly IModulesService _modulesService;
        private readonly IPhaseService _phaseService;
        private readonly IFC1Logger _fc1Logger;
        private readonly IObservationsStatusService _observationStatusService;
        private readonly ITradeService _tradeService;
        private readonly ICommonObsService _commonObsService;
        /// <summary>
        /// Fifteen-minute tolerance used by CompareDatesZip: server zoning media counts as changed
        /// only when it is newer than the local zoning.zip by more than this.
        /// </summary>
        private TimeSpan deltaMinZipTime = new TimeSpan(0, 15, 0);

        /// <summary>
        /// Only stores the injected services; no remote calls or disk access happen until a method
        /// is called.
        /// </summary>
        public ProjectService(IMapper mapper, ILoginService loginService,
            IOrganizationService organizationService, IUserService userService,
            IMediaService mediaService, IPluginContextService pluginContextService,
            IFolderService folderService, IObservationService observationService,
            IFormInstanceService formInstanceService, IPlanService planService,
            IReadDataFromMicroServices readDataFromMicroServices, IModulesService modulesService, IPhaseService phaseService,
            IFC1Logger fC1Logger, IObservationsStatusService observationStatusService,
            ITradeService tradeService, ICommonObsService commonObsService)
        {
            _mapper = mapper;
            _loginService = loginService;
            _organizationService = organizationService;
            _userService = userService;
            _mediaService = mediaService;
            _pluginContextService = pluginContextService;
            _folderService = folderService;
            _folderService = folderService;
            _observationService = observationService;
            _formInstanceService = formInstanceService;
            _planService = planService;
            _readDataFromMicroServices = readDataFromMicroServices;
            _modulesService = modulesService;
            _phaseService = phaseService;
            _fc1Logger = fC1Logger;
            _observationStatusService = observationStatusService;
            _tradeService = tradeService;
            _commonObsService = commonObsService;
        }

        /// <summary>
        /// With an organization, each project gets that organization attached. With null,
        /// Organization is set to null and the unfiltered endpoint is used. The result is sorted
        /// newest first by CreateDate. It is empty when the service returns null.
        /// </summary>
        public async Task<IEnumerable<Project>> GetAllProjects(Organization organization)
        {
            _fc1Logger.Information(FC1LoggerForWhat.Elastic, "ProjectService/GetAllProjects for " + organization?.Id);
            List<Project> returnList = new List<Project>();

            // Example: an organization with Id "42" yields the configured endpoint followed by
            // "?business_organization_id=42". With no organization and no configured endpoint the
            // uri is an empty string.
            string uri = (organization == null ?
                _pluginContextService.GetApiEndPoint("apiBelnoVikProjectsEndPoint") ?? "" :
                _pluginContextService.GetApiEndPoint("apiBelnoVikProjectsEndPoint") +
                                  "?business_organization_id=" + organization.Id);

            // Reads the "projects" key of each page through a POST and expects HTTP 200. A null
            // result skips all enrichment and returns the empty list created above.
            List<ProjectDto> projectDtos =
                     await _readDataFromMicroServices.GetDatasOffset<ProjectDto>(uri, _loginService.CurrentUser.AccessToken, "projects", "POST", "", HttpStatusCode.OK);
            if (projectDtos != null)
            {
                returnList = projectDtos.Select(e => _mapper.Map<Project>(e)).ToList();
                // Caches creators by id so that a creator shared by several projects is looked up
                // only once. For example, ten projects by the same user cause one GetUser call,
                // and the other nine reuse the cached User.
                Dictionary<string, User> usersDict = new Dictionary<string, User>();
                // Enumerates a copy because the outer catch removes the failing project from
                // returnList, and removing from the list being enumerated would throw.
                foreach (var project in returnList.ToArray())
                {
                    try
                    {
                        project.Organization = organization;
                        // Failures while resolving the creator are swallowed. The project stays in
                        // the list, possibly with CreateBy unset.
                        try
                        {
                            string userId = project.CreateById;
                            if (!string.IsNullOrEmpty(userId))
                            {
                                if (usersDict.ContainsKey(userId))
                                {
                                    project.CreateBy = usersDict[userId];
                                }
                                else
                                {
                                    await GetUser(project);
                                    // This line is reached only if GetUser did not throw. After a
                                    // failure the id is not cached, so the next project with the
                                    // same creator tries the lookup again.
                                    usersDict.Add(userId, project.CreateBy);
                                }
                            }
                        }
                        catch { }

                        // A failed thumbnail download is ignored, so a missing image never removes
                        // a project.
                        try { await GetImage(project); }
                        catch { }
                    }
                    catch { returnList.Remove(project); }
                }

                // OrderByDescending is a stable sort, so projects with equal CreateDate keep the
                // order the service returned.
                returnList = returnList.OrderByDescending(e => e.CreateDate).ToList();
            }

            _fc1Logger.Information(FC1LoggerForWhat.Elastic, $"ProjectService/GetAllProjects for {organization?.Id} result = {returnList.Count}");
            return returnList;
        }

        /// <summary>
        /// Requests the project's thumbnail through the media service, passing the project id.
        /// Projects without a MediaResource are skipped. Nothing is assigned to the project here.
        /// </summary>
        private async Task GetImage(Project project)
        {
            if (project.MediaResource == null)
                return;
            await _mediaService.GetImage(project.MediaResource, _loginService.CurrentUser.AccessToken, "", true, true, project.Id, false, "?quality=Thumbnail");
        }

        /// <summary>
        /// Resolves the creator synchronously and then fetches the creator's thumbnail. If the
        /// lookup returns null, CreateBy becomes null and the MediaResource check throws;
        /// GetAllProjects catches that.
        /// </summary>
        private async Task GetUser(Project project)
        {
            string userId = project.CreateById;
            if (!string.IsNullOrEmpty(userId))
            {
                User user = _userService.GetUserInfoSync(_loginService.CurrentUser, userId);
                project.CreateBy = user;

                if (user.MediaResource != null)
                {
                    await _mediaService.GetImage(user.MediaResource, _loginService.CurrentUser.AccessToken, "", true, true, "", true, "?quality=Thumbnail");
                }
            }
        }

        /// <summary>
        /// The endpoint is a format template whose {0} receives the project id. The "companies"
        /// payload is deserialized and mapped. A null payload gives an empty list rather than null.
        /// </summary>
        private async Task<List<Company>> GetCompanies(string projectId, string token)
        {
            _fc1Logger.Information(FC1LoggerForWhat.Elastic, "ProjectService/GetCompanies");
            List<Company> companies = new List<Company>();
            string uri = string.Format(_pluginContextService.GetApiEndPoint("apiGetProjectCompanies"), projectId);
            string datas = await _readDataFromMicroServices.GetDatas(uri, token, "companies");

            if (datas != null)
            {
                List<CompanyDto> companiesDto =
                    JsonConvert.DeserializeObject<List<CompanyDto>>(datas);
                companies =
                    companiesDto.Select(e => _mapper.Map<Company>(e)).ToList();
            }

            _fc1Logger.Information(FC1LoggerForWhat.Elastic, $"ProjectService/GetCompanies found {companies.Count} companies");
            return companies;
        }

        /// <summary>
        /// Leaves Organization untouched when the project carries no organization id.
        /// </summary>
        private async Task GetOrganisation(Project project)
        {
            string orgaId = project.OrganizationId;
            if (!string.IsNullOrEmpty(orgaId))
            {
                Organization organization = _organizationService.GetOrganization(_loginService.CurrentUser, orgaId);
                project.Organization = organization;
            }
        }

        /// <summary>
        /// Loads a single project by appending its id to the endpoint. The HTTP call runs on the
        /// thread pool, and this method blocks on its Result, so the method itself is synchronous.
        /// The using declaration disposes the client when the method returns, after the response
        /// has been read.
        /// </summary>
        public Project GetProject(string projectId)
        {
            _fc1Logger.Information(FC1LoggerForWhat.Elastic, "ProjectService/GetProject for " + projectId);
            string uri = _pluginContextService.GetApiEndPoint("apiGetProjectEndPoint") + projectId;
            string token = _loginService.CurrentUser.AccessToken;
            using var client = _readDataFromMicroServices.CreateHttpClient(uri, token);
            Task<string> result =
                Task.Run(() => _readDataFromMicroServices.UseHttpClient(client, uri, HttpStatusCode.OK));
            ProjectDto projectDto = JsonConvert.DeserializeObject<ProjectDto>(result.Result);
            var project = _mapper.Map<Project>(projectDto);

            GetOrganisation(project);
            GetUser(project);
            GetImage(project);
            _fc1Logger.Information(FC1LoggerForWhat.Elastic, "ProjectService/GetProject for " + projectId + " result=ok");
            return project;
        }


        /// <summary>
        /// Pages through the folder diff endpoint, 500 per page, until the server's meta says no
        /// relaunch is needed. A full read (initialAcces true) resets the shared cursor and keeps
        /// only enabled folders. An incremental read starts from the stored cursor and also keeps
        /// disabled folders, which the merge methods treat as deletions.
        /// </summary>
        public List<Folder> GetProjectFoldersUpdatedList(string projectId, string token, bool initialAcces = true)
        {
            _fc1Logger.Information(FC1LoggerForWhat.Elastic, "ProjectService/GetProjectFoldersUpdatedList");
            if (initialAcces)
                ContinousTokenFolders = null;
            List<Folder> returnList = new List<Folder>();
            string uri = string.Format(_pluginContextService.GetApiEndPoint("apiCreateFolderEndPointDiff"), projectId);
            uri += "?limit=500";
            string newUri = uri;
            bool needtoContinue = true;
            while (needtoContinue)
            {
                // Each pass rebuilds the query from the base uri. The first page without a cursor
                // is "?limit=500&with_deleted=true". A page with cursor abc is
                // "?limit=500&continuous_token=abc", because the cursor branch starts again from
                // uri. The cursor is escaped because it is placed in a query string.
                newUri = uri;
                newUri += "&with_deleted=true";

                if (!string.IsNullOrEmpty(ContinousTokenFolders))
                {
                    newUri = uri + "&continuous_token=" + Uri.EscapeDataString(ContinousTokenFolders);
                }

                var request = _readDataFromMicroServices.CreateWebRequest(newUri, "GET", token);
                // Blocks on the thread-pool task, so the whole loop runs synchronously on the
                // caller's thread.
                Task<string> result = Task.Run(() => _readDataFromMicroServices.UseWebResquest(request, HttpStatusCode.OK));
                var reply = JsonConvert.DeserializeObject<JObject>(result.Result);
                // The reply must contain "folders" and "meta" keys. A missing key makes the
                // indexer return null, and ToString then throws NullReferenceException, which
                // leaves the method.
                var foldersDto = JsonConvert.DeserializeObject<List<FolderDto>>(reply["folders"].ToString());
                if (!initialAcces)
                    returnList.AddRange(foldersDto.Select(e => _mapper.Map<Folder>(e)).ToList());
                else
                    returnList.AddRange(foldersDto.Select(e => _mapper.Map<Folder>(e)).Where(e => e.Enabled)
                                               .ToList());

                // The cursor is stored even from the last page. This lets the next incremental
                // call ask only for changes after this read.
                var meta = JsonConvert.DeserializeObject<MetaDto>(reply["meta"].ToString());
                if (!meta.NeddRelaunch)
                    needtoContinue = false;
                ContinousTokenFolders = meta.ContinousToken;
            }
            _fc1Logger.Information(FC1LoggerForWhat.Elastic, $"ProjectService/GetProjectFoldersList found {returnList.Count} folders");
            return returnList;
        }

        /// <summary>
        /// A full read with the default initialAcces true, so it also resets the shared folder
        /// cursor.
        /// </summary>
        public List<Folder> GetProjectFolders(string projectId, string token)
        {
            return GetProjectFoldersUpdatedList(projectId, token);
        }

        /// <summary>
        /// Same paging and cursor rules as the folder variant, applied to the "plans" key and the
        /// ContinousTokenPlans cursor.
        /// </summary>
        public List<Plan> GetProjectPlansUpdatedList(string projectId, string token, bool initialAcces = true)
        {
            _fc1Logger.Information(FC1LoggerForWhat.Elastic, "ProjectService/GetProjectPlansUpdated");
            if (initialAcces)
                ContinousTokenPlans = null;
            List<Plan> returnList = new List<Plan>();
            string uri = string.Format(_pluginContextService.GetApiEndPoint("apiGetProjectPlansEndPointdiff"), projectId);
            uri += "?limit=500";
            string newUri = uri;
            bool needtoContinue = true;
            while (needtoContinue)
            {
                newUri = uri;
                newUri += "&with_deleted=true";

                if (!string.IsNullOrEmpty(ContinousTokenPlans))
                {
                    newUri = uri + "&continuous_token=" + Uri.EscapeDataString(ContinousTokenPlans);
                }

                var request = _readDataFromMicroServices.CreateWebRequest(newUri, "GET", token);
                Task<string> result = Task.Run(() => _readDataFromMicroServices.UseWebResquest(request, HttpStatusCode.OK));

                var reply = JsonConvert.DeserializeObject<JObject>(result.Result);
                // As with folders, a reply without "plans" or "meta" throws here or below.
                var plansDto = JsonConvert.DeserializeObject<List<PlanDto>>(reply["plans"].ToString());

                if (!initialAcces)
                    returnList.AddRange(plansDto.Select(e => _mapper.Map<Plan>(e)).ToList());
                else
                    returnList.AddRange(plansDto.Select(e => _mapper.Map<Plan>(e)).Where(e => e.Enabled)
                                                .ToList());
                var meta = JsonConvert.DeserializeObject<MetaDto>(reply["meta"].ToString());

                if (!meta.NeddRelaunch)
                    needtoContinue = false;
                ContinousTokenPlans = meta.ContinousToken;

            }
            _fc1Logger.Information(FC1LoggerForWhat.Elastic, $"ProjectService/GetProjectPlansUpdated found {returnList.Count} plans");
            return returnList;
        }

        /// <summary>
        /// A full read that resets the shared plan cursor.
        /// </summary>
        public List<Plan> GetProjectPlans(string projectId, string token)
        {
            return GetProjectPlansUpdatedList(projectId, token);
        }

        /// <summary>
        /// Applies a folder diff to project.Root. Enabled entries are inserted or updated, and
        /// disabled entries are removed. The folder whose id equals zoningFolderId is left as it
        /// is. Whenever a parent id cannot be found in the tree, the root is used instead.
        /// </summary>
        private void MergeFoldersUpdatedList(Project project, List<Folder> updatedFolders, Guid zoningFolderId)
        {
            foreach (var folder in updatedFolders)
            {
                if (folder.Id == zoningFolderId)
                    continue; // skip zoning folder
                if (folder.Enabled) // added or updated folders
                {
                    // Only the name and the parent change are applied to an existing folder. Other
                    // properties of the incoming folder are not copied, and the existing object
                    // stays in the tree.
                    var existingFolder = _folderService.GetFolderById(project.Root, folder.Id);
                    if (existingFolder == null)    // new folder
                    {
                        // A new folder whose parent is not in the tree yet is placed under the
                        // root. This happens for example when the parent comes later in the same
                        // diff.
                        var parent = _folderService.GetFolderById(project.Root, folder.ParentId);
                        if (parent == null) parent = project.Root;
                        _folderService.AddFolder(parent, folder);
                    }
                    else    //update folder
                    {
                        if (existingFolder.Name != folder.Name)
                            existingFolder.Name = folder.Name;

                        if (existingFolder.ParentId != folder.ParentId)    // folder movement operation
                        {
                            var newParent = _folderService.GetFolderById(project.Root, folder.ParentId);
                            if (newParent == null) newParent = project.Root;
                            var currentParent = _folderService.GetFolderById(project.Root, existingFolder.ParentId);
                            if (currentParent == null) currentParent = project.Root;
                            // On a move, the existing folder, with its subfolders and plans,
                            // goes from its old parent to the new one.
                            _folderService.Remove(currentParent, existingFolder);
                            // ParentId is updated before AddFolder so that the moved folder
                            // records its new parent. A later diff compares against this value.
                            existingFolder.ParentId = folder.ParentId;
                            _folderService.AddFolder(newParent, existingFolder);
                        }
                    }
                }
                else     // deleted folders
                {
                    // The parent is taken from the diff entry. A deleted folder that is not in the
                    // local tree is simply ignored.
                    var existingFolder = _folderService.GetFolderById(project.Root, folder.Id);
                    var parent = _folderService.GetFolderById(project.Root, folder.ParentId);
                    if (parent == null) parent = project.Root;
                    if (existingFolder != null)
                        _folderService.Remove(parent, existingFolder);
                }

            }
        }

        /// <summary>
        /// Applies a plan diff to project.Root. Disabled plans are removed from their current
        /// parent. Enabled plans are replaced: the existing object is removed and the incoming Plan
        /// object is added. Anything held only on the old object, such as its Observations list,
        /// therefore leaves the tree with it.
        /// </summary>
        private void MergePlansUpdatedList(Project project, List<Plan> updatedPlans)
        {

            foreach (var plan in updatedPlans)
            {
                if (!plan.Enabled)  // deleted plans
                {
                    var existingPlan = _planService.GetPlanFromId(project.Root, plan.Id);
                    if (existingPlan != null)
                        _planService.Remove(existingPlan.Parent, existingPlan);
                }
                else    // added or updated plans
                {
                    var existingPlan = _planService.GetPlanFromId(project.Root, plan.Id);
                    if (existingPlan != null)
                    {
                        if (existingPlan.ParentId == plan.ParentId)
                        {
                            // Same parent: the plan is removed and the new object re-added there,
                            // which refreshes all its fields at once.
                            var parent = _folderService.GetFolderById(project.Root, plan.ParentId);
                            if (parent == null) parent = project.Root;
                            _planService.Remove(parent, existingPlan);
                            _folderService.AddPlan(parent, plan);
                        }
                        else  // plan movement operation
                        {
                            // Move: the plan is removed from its recorded parent and added under
                            // the new one, with the root as fallback for either.
                            var currentParent = _folderService.GetFolderById(project.Root, existingPlan.ParentId);
                            if (currentParent == null) currentParent = project.Root;
                            _planService.Remove(currentParent, existingPlan);
                            var newParent = _folderService.GetFolderById(project.Root, plan.ParentId);
                            if (newParent == null) newParent = project.Root;
                            _folderService.AddPlan(newParent, plan);

                        }
                    }
                    else
                    {
                        // An unknown plan is new and is added under its parent, or under the root
                        // if that parent is missing.
                        var parent = _folderService.GetFolderById(project.Root, plan.ParentId);
                        if (parent == null) parent = project.Root;
                        _folderService.AddPlan(parent, plan);
                    }
                }
            }
        }

        /// <summary>
        /// Pulls incremental folder and plan diffs from the stored cursors and merges them into
        /// project.Root. A fresh Guid is passed as the zoning id so that no folder matches it and
        /// none is skipped. Folders are merged before plans so that a plan placed in a newly
        /// created folder can find its parent.
        /// </summary>
        public void UpdateProjectLocations(Project project)
        {
            _fc1Logger.Information(FC1LoggerForWhat.Elastic, "ProjectService/UpdateProjectLocations for " +
                                                             project.Id + " ");

            string token = _loginService.CurrentUser.AccessToken;
            string projectId = project.Id;
            var foldersUpdated = GetProjectFoldersUpdatedList(projectId, token, false);
            var plansUpdated = GetProjectPlansUpdatedList(projectId, token, false);
            MergeFoldersUpdatedList(project, foldersUpdated, Guid.NewGuid());
            MergePlansUpdatedList(project, plansUpdated);

            _fc1Logger.Information(FC1LoggerForWhat.Elastic, "ProjectService/UpdateProjectLocations for " +
                                                             project.Id + " ");
        }

        /// <summary>
        /// Reads incremental diffs, which advances both shared cursors, and checks the zones of one
        /// zoning folder against them and the local tree. It returns a warning for each removed or
        /// renamed zone layer, or a single FolderRemoved warning for the folder itself. The diff is
        /// merged only after the checks, so local lookups still see the tree as it was before this
        /// refresh.
        /// </summary>
        public async Task<List<RefreshFolderWarning>> GetZonesModified(Project project, Folder zoningFolder, bool missingIsNotError, bool ignoreRename = false)
        {
            _fc1Logger.Information(FC1LoggerForWhat.Elastic, $"ProjectService/GetZonesModified for {project.Id} / {zoningFolder.Id}");
            List<RefreshFolderWarning> returnList = new List<RefreshFolderWarning>();

            string token = _loginService.CurrentUser.AccessToken;
            string projectId = project.Id;



            List<Folder> foldersUpdated = GetProjectFoldersUpdatedList(projectId, token, false);
            List<Plan> plansUpdated = GetProjectPlansUpdatedList(projectId, token, false);

            // The zoning folder counts as deleted if the diff contains it disabled.
            bool isDeleted = foldersUpdated.Where(f => f.Id == zoningFolder.Id && !f.Enabled).Any();

            // Looked up in the local tree before merging. A missing folder gets the same
            // FolderRemoved warning as an explicit deletion.
            Folder folder = _folderService.GetFolderById(project.Root, zoningFolder.Id);

            if (isDeleted)
            {
                returnList.Add(new RefreshFolderWarning() { Reason = RefreshFolderWarningReason.FolderRemoved });
            }
            else if (folder == null)
            {
                returnList.Add(new RefreshFolderWarning() { Reason = RefreshFolderWarningReason.FolderRemoved });
            }
            else if (zoningFolder.Zoning.PublishDone)
            {
                foreach (var zone in zoningFolder.Zoning.Zones.ToArray())
                {
                    // A zone's Id is also the id of its plan, so it is used directly to find the
                    // local plan and its diff entry.
                    Guid id = zone.Id;
                    Guid? folderId = zone.FolderId;
                    Plan planUpdated = null;
                    var plan = _planService.GetPlanFromId(project.Root, id);

                    // When the diff contains the plan, that entry takes precedence over the local
                    // plan in the checks below.
                    var list = plansUpdated.Where(p => p.Id == id);
                    if (list.Any())
                        planUpdated = list.FirstOrDefault();

                    // With secondary layers, a zone that has its own folder is first checked for
                    // folder deletion or rename. Each of those cases adds exactly one warning and
                    // skips the plan checks through continue.
                    if (zoningFolder.Zoning.SecondaryLayers.Any())
                    {
                        if (folderId.HasValue)
                        {
                            Folder childFolder = _folderService.GetFolderById(project.Root, folderId.Value);
                            if (foldersUpdated.Where(f => f.Id == folderId && !f.Enabled).Any())   //zone folder deleted
                            {
                                returnList.Add(new RefreshFolderWarning
                                {
                                    ZoneId = id,
                                    Reason = RefreshFolderWarningReason.LayerRemoved,
                                    OldName = zone.Name
                                });
                                continue;
                            }
                            else if (childFolder == null || !childFolder.Enabled)
                            {
                                returnList.Add(new RefreshFolderWarning
                                {
                                    ZoneId = id,
                                    Reason = RefreshFolderWarningReason.LayerRemoved,
                                    OldName = zone.Name
                                });
                                continue;
                            }
                            else
                            {
                                // The name from the diff takes precedence. The local folder name
                                // is compared only when the diff does not rename the folder.
                                var updatedFolder = foldersUpdated.FirstOrDefault(f => f.Id == folderId);  //zone folder renamed
                                if (updatedFolder != null && updatedFolder.Name != zone.Name)
                                {
                                    returnList.Add(new RefreshFolderWarning
                                    {
                                        ZoneId = id,
                                        Reason = RefreshFolderWarningReason.LayerRenamed,
                                        OldName = zone.Name,
                                        NewName = updatedFolder.Name
                                    });
                                    continue;
                                }
                                else if (childFolder.Name != zone.Name)
                                {
                                    returnList.Add(new RefreshFolderWarning
                                    {
                                        ZoneId = id,
                                        Reason = RefreshFolderWarningReason.LayerRenamed,
                                        OldName = zone.Name,
                                        NewName = childFolder.Name
                                    });
                                    continue;
                                }

                            }
                        }
                    }

                    // A plan disabled in the diff, or missing or disabled locally, gives a
                    // LayerRemoved warning, and no rename check is made for it.
                    if (planUpdated != null && !planUpdated.Enabled)
                    {
                        returnList.Add(new RefreshFolderWarning
                        {
                            ZoneId = id,
                            Reason = RefreshFolderWarningReason.LayerRemoved,
                            OldName = zone.Name
                        });

                    }
                    else if (plan == null || !plan.Enabled)
                    {
                        returnList.Add(new RefreshFolderWarning
                        {
                            ZoneId = id,
                            Reason = RefreshFolderWarningReason.LayerRemoved,
                            OldName = zone.Name
                        });
                    }
                    else
                    {
                        // Example: zone "Level 1" with master layer "Arch" expects plan name
                        // "Level 1 - Arch". With no master layer name but with secondary layers it
                        // expects "Level 1 - Main plan". A zone without a folder id expects just
                        // "Level 1".
                        var planExpectedName = zone.Name;
                        var fsExpectedName = planExpectedName;
                        if (folderId != null)
                        {
                            if (!String.IsNullOrEmpty(zoningFolder.Zoning.MasterLayer.Name))
                            {
                                fsExpectedName = planExpectedName + " - " + zoningFolder.Zoning.MasterLayer.Name;
                            }
                            else if (zoningFolder.Zoning.SecondaryLayers.Any())
                            {
                                fsExpectedName = planExpectedName + " - " + "Main plan";
                            }
                        }

                        // ignoreRename suppresses only plan rename warnings. Zone-folder rename
                        // warnings above are still raised.
                        if (!ignoreRename)
                        {
                            if (planUpdated != null && planUpdated.Name != fsExpectedName)
                            {
                                returnList.Add(new RefreshFolderWarning
                                {
                                    ZoneId = id,
                                    Reason = RefreshFolderWarningReason.LayerRenamed,
                                    OldName = planExpectedName,
                                    NewName = planUpdated.Name
                                });
                            }
                            else if (plan != null && plan.Name != fsExpectedName)
                            {
                                returnList.Add(new RefreshFolderWarning
                                {
                                    ZoneId = id,
                                    Reason = RefreshFolderWarningReason.LayerRenamed,
                                    OldName = planExpectedName,
                                    NewName = plan.Name
                                });
                            }
                        }
                    }

                }
            }

            // The zoning folder's own entry in the diff is skipped so that the merge does not
            // change it. Its zones have already been reported above.
            MergeFoldersUpdatedList(project, foldersUpdated, zoningFolder.Id);
            MergePlansUpdatedList(project, plansUpdated);

            _fc1Logger.Information(FC1LoggerForWhat.Elastic, $"ProjectService/GetZonesModified for {project.Id} / {zoningFolder.Id} result={returnList.Count}");
            return returnList;
        }

        /// <summary>
        /// Marks the project for local plotting with a marker file in its cache folder. Only the
        /// file's existence matters, not its content.
        /// </summary>
        public void ForceLocalPlot(Project project)
        {
            File.WriteAllText(GetForceLocalPlotPath(project), "1");
        }

        /// <summary>
        /// GetCachePath creates the project cache folder as a side effect, even when the marker is
        /// absent.
        /// </summary>
        public bool IsForceLocalPlot(Project project)
        {
            return File.Exists(GetForceLocalPlotPath(project));
        }

        private string GetForceLocalPlotPath(Project project)
        {
            return Path.Combine(GetCachePath(project), "localPlot.config");
        }

        /// <summary>
        /// Does a full folder read, which resets the shared folder cursor, and reports zoning files
        /// that changed on either side. Ids in existingFolders that the server no longer returns
        /// are reported as deleted. A null existingFolders skips that second check.
        /// </summary>
        public async Task<List<RefreshWarning>> GetLocationsZoningNeedRefresh(Project project, Dictionary<Guid, string> existingFolders)
        {
            _fc1Logger.Information(FC1LoggerForWhat.Elastic, "ProjectService/GetLocationsZoningNeedRefresh for " +
                                                             project.Id);
            List<RefreshWarning> returnList = new List<RefreshWarning>();

            string token = _loginService.CurrentUser.AccessToken;
            string projectId = project.Id;
            List<Folder> folders = GetProjectFolders(projectId, token);

            string projectCache = GetCachePath(project);

            foreach (var folder in folders)
            {
                if (folder.ZoningMedia != null && !String.IsNullOrEmpty(folder.ZoningMedia.Url))
                {
                    // checking zoning modifications
                    string sFolderToZip = Path.Combine(_folderService.GetCachePath(projectCache, folder));
                    string zonefileExpectedName = _folderService.GetZoningDwgName(folder);
                    string expectedFile = Path.Combine(sFolderToZip, zonefileExpectedName);

                    string sFileZip = Path.Combine(sFolderToZip, "zoning.zip");
                    // For a missing file, File.GetLastWriteTime returns midnight of 1 January 1601
                    // UTC converted to local time. A missing file therefore looks very old, and
                    // the File.Exists checks below keep such a file from producing a warning.
                    DateTime timePlanFile = File.GetLastWriteTime(expectedFile);
                    DateTime timeZip = File.GetLastWriteTime(sFileZip);
                    DateTime timeZipWeb = folder.ZoningMedia.UpdatedAt;

                    int diff = CompareDatesZip(timeZipWeb, timePlanFile, timeZip);

                    // Result 1 means the local drawing is newer than the server media and was
                    // changed locally. Result 2 means the server media is newer than the local zip
                    // by more than the tolerance.
                    if (File.Exists(expectedFile) && diff == 1)
                    {
                        returnList.Add(new RefreshWarning(folder.Id, folder.Name, RefreshWarningReason.FileZipModified, timeZipWeb, timePlanFile));
                    }
                    else if (File.Exists(sFileZip) && diff == 2) /* zip different */
                    {
                        returnList.Add(new RefreshWarning(folder.Id, folder.Name, RefreshWarningReason.ZoningSettingsModified, timeZipWeb, timeZip));
                    }
                }
            }

            if (existingFolders != null)
            {
                // A linear scan per id, so the cost grows with existingFolders times folders. For
                // example, an id missing from the server list of 30 folders is compared 30 times
                // before it is reported.
                foreach (var id in existingFolders)
                {
                    bool exists = false;
                    foreach (var folder in folders)
                    {
                        if (id.Key == folder.Id)
                        {
                            exists = true;
                            break;
                        }
                    }

                    if (!exists)  // folder has been deleted
                    {
                        returnList.Add(new RefreshWarning(id.Key, id.Value, RefreshWarningReason.FolderDeletedOnWebApp, null, null));
                    }
                }
            }

            _fc1Logger.Information(FC1LoggerForWhat.Elastic, $"ProjectService/GetLocationsZoningNeedRefresh for {project.Id} result = {returnList.Count}");
            return returnList;
        }

        /// <summary>
        /// Example: web 10:30, drawing 10:00, zip 10:00. The web time is not before the drawing
        /// time, and 30 minutes exceeds the 15-minute tolerance, so the result is 2. With web 10:10
        /// the gap is only 10 minutes, so the result is -1. A drawing saved at 10:40 makes the
        /// result 1 whatever the zip time is.
        /// </summary>
        private int CompareDatesZip(DateTime timeZipWeb, DateTime timeBlueprint, DateTime timeZip)
        {
            if (timeZipWeb < timeBlueprint)
                return 1;
            else if ((timeZipWeb - timeZip) > deltaMinZipTime)
                return 2;
            return -1;
        }

        /// <summary>
        /// Reloads statuses, priorities, form instances and observations for the project and
        /// distributes them to the plans of project.Root. The three lists are cleared before any
        /// fetch, so an exception during a fetch leaves them empty or partly filled.
        /// </summary>
        public async Task GetItems(Project project)
        {
            _fc1Logger.Information(FC1LoggerForWhat.Elastic, "ProjectService/GetItems for " + project.Id);
            string token = _loginService.CurrentUser.AccessToken;

            project.ObservationStatus.Clear();
            project.ObservationPriorities.Clear();
            project.FormInstancePriorities.Clear();

            List<Status> status = await _observationStatusService.GetStatus(project, token);
            project.ObservationStatus.AddRange(status);
            List<Priority> priorities = await _observationService.GetPriorities(project, token);
            project.ObservationPriorities.AddRange(priorities);
            List<Priority> formInstancPriorities = await _formInstanceService.GetPriorities(project, token);
            project.FormInstancePriorities.AddRange(formInstancPriorities);
            List<FormInstance> formInstances =
                await _formInstanceService.GetFormInstance(project, token, _loginService.CurrentUser);
            List<Observation> observations =
                await _observationService.GetObservations(project, token);
            // The observations are replaced by the completed list returned for the current user,
            // and only that list is distributed.
            observations = await _observationService.CompleteObservations(project, observations, _loginService.CurrentUser);

            // clear Observations and FormInstances of Root folder
            project.Root.Observations.Clear();
            project.Root.FormInstances.Clear();

            // assign Observations and FormInstances to plans
            AddItemToPlan(project.Root, formInstances, observations);
        }

        /// <summary>
        /// Walks the folder tree recursively and gives each plan the enabled items whose PlanId
        /// matches its Id. Items whose plan is not in the tree are not attached anywhere.
        /// </summary>
        private void AddItemToPlan(Folder folder, List<FormInstance> formInstances, List<Observation> observations)
        {
            foreach (var localisation in folder.Locations)
            {
                if (localisation is Folder)
                {
                    AddItemToPlan(localisation as Folder, formInstances, observations);
                }
                else if (localisation is Plan)
                {
                    Plan plan = localisation as Plan;

                    // assign Observations and FormInstances to the plan
                    plan.Observations.Clear();
                    plan.FormInstances.Clear();

                    plan.Observations.AddRange(observations.Where(o => o.PlanId == plan.Id && o.Enabled));
                    plan.FormInstances.AddRange(formInstances.Where(o => o.PlanId == plan.Id && o.Enabled));
                }
            }
        }

        /// <summary>
        /// Refreshes modules, companies, trades, members and phases, downloads zoning archives when
        /// needed, and rebuilds the location tree from full folder and plan reads. erase controls
        /// zoning downloads: true always downloads. False and null keep the cached files under the
        /// conditions traced below. noZip skips zoning entirely. Download errors are collected and
        /// thrown together only after everything else is done.
        /// </summary>
        public async Task GetLocations(Project project, bool? erase = null, bool noZip = false)
        {

            _fc1Logger.Information(FC1LoggerForWhat.Elastic, $"ProjectService/GetLocations for {project.Id} nozip={noZip}");
            string token = _loginService.CurrentUser.AccessToken;
            string projectId = project.Id;

            // GetModules
            List<Module> modules = await _modulesService.GetModules(project, token);
            project.Modules.Clear();
            project.Modules.AddRange(modules);
            project.ModulesActifs.Clear();
            // ModulesActifs holds just the ids of the modules just loaded, in the same order.
            foreach (var item in modules)
            {
                project.ModulesActifs.Add(item.Id);
            }

            // GetCompanies
            List<Company> companies = await GetCompanies(project.Id, token);
            project.Companies.Clear();
            project.Companies.AddRange(companies);

            // GetTrade & CommonObs
            List<Trade> trades = await _tradeService.GetTrades(project, token);
            List<CommonObservation> commonObs = await _commonObsService.GetCommonObservations(project, token);
            // Links common observations to their trades before both lists are stored on the
            // project.
            _tradeService.AddCommonObs(trades, commonObs);
            project.Trades.Clear();
            project.Trades.AddRange(trades);
            project.CommonObs.Clear();
            project.CommonObs.AddRange(commonObs);

            // These lists are cleared here but not refilled. GetItems is the method that loads
            // them.
            project.ObservationStatus.Clear();
            project.ObservationPriorities.Clear();
            project.FormInstancePriorities.Clear();


            // Both are full reads, so both shared cursors are reset. Later incremental calls then
            // return only changes after this snapshot.
            List<Folder> folders = GetProjectFolders(projectId, token);
            List<Plan> plans = GetProjectPlans(projectId, token);

            // Load zoning
            string projectCache = GetCachePath(project);
            string downLoadErrors = "";
            if (!noZip)
                foreach (var folder in folders)
                {
                    if (folder.ZoningMedia != null && !String.IsNullOrEmpty(folder.ZoningMedia.Url))
                    {
                        _fc1Logger.Information(FC1LoggerForWhat.Elastic, $"ProjectService/GetLocations/Verify Zoning zip for {folder.Id}");

                        string sFolderToZip = Path.Combine(_folderService.GetCachePath(projectCache, folder));
                        string zonefileExpectedName = _folderService.GetZoningDwgName(folder);
                        string expectedFile = Path.Combine(sFolderToZip, zonefileExpectedName);

                        string sFileZip = Path.Combine(sFolderToZip, "zoning.zip");
                        DateTime timePlanFile = File.GetLastWriteTime(expectedFile);
                        DateTime timeZip = File.GetLastWriteTime(sFileZip);
                        DateTime timeZipWeb = folder.ZoningMedia.UpdatedAt;

                        int diff = CompareDatesZip(timeZipWeb, timePlanFile, timeZip);
                        try
                        {
                            // The empty branch keeps the cached zoning. Both the drawing and
                            // zoning.zip must exist. With erase true, the zoning is always
                            // downloaded. With erase false, the cache is kept only when diff is 1
                            // or 2, and is downloaded when diff is -1. With erase null, the cache
                            // is kept when the drawing is not older than the server media.
                            if (File.Exists(expectedFile) && File.Exists(sFileZip) &&
                                (erase != null || !(timePlanFile < timeZipWeb)) &&
                                    erase != true && !(erase == false && diff < 0))
                            {

                            }
                            else
                            {
                                await _mediaService.GetZoning(folder.ZoningMedia, token, sFolderToZip);
                            }
                        }
                        catch (Exception e)
                        {
                            // The localized message receives the folder name through {0}.
                            // Collecting the message instead of rethrowing lets the other folders
                            // still be downloaded.
                            string folderErrorMessage = string.Format(IoC.Get<IMultiLanguagesService>().GetString("project.download.error.folder"), folder.Name);

                            downLoadErrors += $"{folderErrorMessage}{System.Environment.NewLine}{e.Message}{System.Environment.NewLine}{System.Environment.NewLine}";
                            _fc1Logger.Error(FC1LoggerForWhat.Elastic, e, "ProjectService/loading plan media");
                        }
                    }
                }

            List<User> members = await _userService.GetProjectUsers(project, token);
            project.Members = members;

            List<Phase> phases = await _phaseService.GetPhase(project, token);
            project.Phases = phases;

            project.Root.Observations.Clear();
            project.Root.FormInstances.Clear();

            // A cached plan image is deleted when it is older than the server's UpdatedAt or when
            // its MD5 differs from the server's, compared case-insensitively. A deletion failure
            // is ignored and the file stays.
            foreach (var plan in plans)
            {
                if (plan.MediaResource != null)
                {
                    string imagePath =
                        _mediaService.GetPathInCache(plan.MediaResource.Id, plan.MediaResource.FileName,
                            project.Id, plan.MediaResource.MimeType);

                    if (File.Exists(imagePath))
                    {
                        string md5OnDisk = Md5Utils.ComputeMd5(imagePath);
                        if (File.GetLastWriteTime(imagePath) < plan.MediaResource.UpdatedAt || !md5OnDisk.Equals(plan.MediaResource.Md5, StringComparison.InvariantCultureIgnoreCase))
                        {
                            try
                            {
                                _fc1Logger.Information(FC1LoggerForWhat.Elastic,
                                    $"ProjectService/GetLocations Erase too old file for {plan.Id}");
                                File.Delete(imagePath);
                            }
                            catch
                            {
                            }
                        }
                    }
                }
            }
            // Dictionary.Add throws on a duplicate folder id, and that exception ends GetLocations
            // before the tree is rebuilt.
            Dictionary<Guid, Folder> tempDictOfFoldersById = new Dictionary<Guid, Folder>();
            foreach (var folder in folders)
                tempDictOfFoldersById.Add(folder.Id, folder);

            // The tree is rebuilt on Project.Instance.Root, not on the project argument. An empty
            // ParentId means top level. A folder or plan whose parent id is neither empty nor
            // among the loaded folders is left out. Parents are looked up in the dictionary, so
            // the order of the list does not matter.
            Project.Instance.Root.Locations.Clear();
            foreach (var folder in folders)
            {
                if (folder.ParentId == Guid.Empty)
                    _folderService.AddFolder(Project.Instance.Root, folder);
                else if (tempDictOfFoldersById.ContainsKey(folder.ParentId))
                    _folderService.AddFolder(tempDictOfFoldersById[folder.ParentId], folder);
            }
            foreach (var plan in plans)
            {
                if (plan.ParentId == Guid.Empty)
                    _folderService.AddPlan(Project.Instance.Root, plan);
                else if (tempDictOfFoldersById.ContainsKey(plan.ParentId))
                    _folderService.AddPlan(tempDictOfFoldersById[plan.ParentId], plan);
            }

            _folderService.SortByPosition(Project.Instance.Root, true);

            // Runs before any collected download error is thrown, so cache cleanup happens even
            // when a zoning download failed.
            CleanCacheAfterGetLocations(project, plans);

            // Throwing here still leaves the project updated. Callers see one exception whose
            // message lists every failed folder.
            if (!String.IsNullOrEmpty(downLoadErrors))
            {
                throw new Exception(downLoadErrors);
            }
        }

        /// <summary>
        /// Deletes top-level files in the plugin cache folder for this project whose name without
        /// extension matches neither a plan's media id nor the project's media id. Subfolders are
        /// not scanned. The project-image check sits inside the plans loop, so with an empty plan
        /// list every file is deleted, including the project image. Deletion errors are ignored.
        /// </summary>
        private void CleanCacheAfterGetLocations(Project project, List<Plan> plans)
        {
            _fc1Logger.Information(FC1LoggerForWhat.Elastic, "ProjectService/CleanCacheAfterGetLocations");

            string projectCachePath = _pluginContextService.GetCachePath();

            projectCachePath = Path.Combine(projectCachePath, project.Id);

            if (!Directory.Exists(projectCachePath))
                return;

            foreach (var file in Directory.GetFiles(projectCachePath, "*.*",
                System.IO.SearchOption.TopDirectoryOnly))
            {
                string filename = System.IO.Path.GetFileNameWithoutExtension(file);
                bool erase = true;
                foreach (var plan in plans)
                {
                    if (plan.MediaResource != null && plan.MediaResource.Id == filename)
                    {
                        erase = false;
                    }
                    if (project.MediaResource != null && project.MediaResource.Id == filename)
                    {
                        erase = false;
                    }
                }

                if (erase)
                {
                    try
                    {
                        _fc1Logger.Information(FC1LoggerForWhat.Elastic,
                            $"ProjectService/CleanCacheAfterGetLocations delete file {file}");
                        File.Delete(file);
                    }
                    catch
                    {
                    }
                }
            }
        }

        /// <summary>
        /// The path is the documents path returned by FcPath, then "Projects", then the project id.
        /// The folder is created on first use, so every caller gets an existing directory.
        /// </summary>
        public string GetCachePath(Project project)
        {
            string projectCachePath = Path.Combine(FcPath.GetDocumentPath(), "Projects", project.Id);

            if (!Directory.Exists(projectCachePath))
                Directory.CreateDirectory(projectCachePath);

            return projectCachePath;
        }

        /// <summary>
        /// Returns a fixed English label that does not go through the language service.
        /// </summary>
        public string ClosedLabel()
        {
            return "Done";
        }
    }
}
