/*
 * Loads a project's forms, form instances and priorities from configured endpoints and turns them
 * into models for the caller. Each endpoint template is filled with the project id and read
 * through _readDataFromMicroServices with the caller's token. The JSON is deserialized into Dtos
 * and mapped with AutoMapper, and forms, statuses and priorities are localized to the API language
 * from _multiLanguagesService. GetFormInstance fetches the forms first, because
 * CompleteFormInstances needs them to attach each instance's Form and Status. It then resolves the
 * instance's user, priority, company, module and phase ids into objects.
 */
using AutoMapper;
using ZENVERO.BusinessLogic.Services.Interfaces;
using ZENVERO.Languages.Services.Interfaces;
using ZENVERO.Models.Dtos;
using ZENVERO.Models.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;

namespace ZENVERO.BusinessLogic.Services
{
    public class FormInstanceService : IFormInstanceService
    {
        private readonly IPluginContextService _pluginContextService;
        private readonly IMapper _mapper;
        private readonly IMultiLanguagesService _multiLanguagesService;
        private readonly IUserService _userService;
        private readonly IReadDataFromMicroServices _readDataFromMicroServices;
        private readonly IFC1Logger _fc1Logger;

        public FormInstanceService(IPluginContextService pluginContextService, IMapper mapper, IMultiLanguagesService multiLanguagesService, IReadDataFromMicroServices readDataFromMicroServices
            , IUserService userService, IFC1Logger fc1Logger)
        {
            this._pluginContextService = pluginContextService;
            this._mapper = mapper;
            this._multiLanguagesService = multiLanguagesService;
            this._userService = userService;
            this._readDataFromMicroServices = readDataFromMicroServices;
            this._fc1Logger = fc1Logger;

        }

        public async Task<List<FormInstance>> GetFormInstance(Project project, string token, User currentUser)
        {
            _fc1Logger.Information(FC1LoggerForWhat.Elastic, "FormInstanceService/GetFormInstance");
            List<FormInstance> forminstances = new List<FormInstance>();
            List<Form> forms = await GetForms(project, token);
            // The configured endpoint is a format template, and string.Format puts project.Id into
            // it.
            string apiFormInstnaceEndPoint = string.Format(_pluginContextService.GetApiEndPoint("apiGetPlanFormInstanceEndPoint"), project.Id);

            // A null result skips the block, so the method returns an empty list rather than null.
            string jsonResult = await _readDataFromMicroServices.GetDatas(apiFormInstnaceEndPoint, token, "form_instances");
            if (jsonResult != null)
            {
                List<FormInstanceDto> formInstanceDtos = JsonConvert.DeserializeObject<List<FormInstanceDto>>(jsonResult);
                // Disabled instances are dropped after mapping, so they are never completed and
                // are not in the count logged below.
                forminstances = formInstanceDtos.Select(e => _mapper.Map<FormInstance>(e)).Where(f => f.Enabled).ToList();
                forminstances = CompleteFormInstances(project, forminstances, currentUser, forms);
            }

            _fc1Logger.Information(FC1LoggerForWhat.Elastic, $"FormInstanceService/GetFormInstance found {forminstances.Count} form instances");

            return forminstances;

        }

        /// <summary>
        /// Fills in the reference properties of each instance in place and returns the same list.
        /// Users are fetched once per distinct id, and everything else is looked up in the given
        /// forms list or in the project's collections.
        /// </summary>
        private List<FormInstance> CompleteFormInstances(Project project, List<FormInstance> formInstances, User currentUser, List<Form> forms)
        {
            _fc1Logger.Information(FC1LoggerForWhat.Elastic, "FormInstanceService/CompleteFormInstances");

            //CreatedByIds
            var CreatedByIds = formInstances.GroupBy(o => o.CreatedById).Select(g => g.First().CreatedById);

            //UpdatedByIds
            var UpdatedByIds = formInstances.GroupBy(o => o.UpdatedById).Select(g => g.First().UpdatedById);


            //AssigneeIds
            List<string> userIds = formInstances.GroupBy(o => o.AssigneeId).Select(g => g.First().AssigneeId).ToList();
            // Assignee, updater and creator ids go into one list so a user who plays several roles
            // is fetched only once.
            userIds.AddRange(UpdatedByIds);
            userIds.AddRange(CreatedByIds);
            // GroupBy and First keep one copy of each id, in first-seen order; for example
            // assignee "u1", creator "u1" and updater null give the ids "u1" and null.
            var distinctUserIds = userIds.GroupBy(s => s).Select(g => g.First());

            //search in dictionary and browse filtered Ids
            Dictionary<string, User> dictionary = new Dictionary<string, User>();
            //get user info
            foreach (var userId in distinctUserIds)
            {
                // The null id left by the grouping above is skipped, so only real ids reach the
                // user service and become dictionary keys.
                if (userId != null)
                {
                    // This is a synchronous call made once per distinct user id inside the loop,
                    // so its cost grows with the number of users.
                    User user = _userService.GetUserInfoSync(currentUser, userId);
                    dictionary.Add(userId, user);
                }
            }
            //feed the user to the instance
            foreach (var instance in formInstances)
            {
                #region Obsolete Form
                var formId = instance.FormId;
                // FirstOrDefault leaves Form null when the id is not among the project's forms,
                // and the Status lookup below depends on that.
                instance.Form = forms.FirstOrDefault(f => f.Id == formId);
                #endregion

                if (instance.PriorityId != null)
                {
                    // An id that is not in the project's priority list leaves Priority null.
                    instance.Priority = project.FormInstancePriorities.FirstOrDefault(p => p.Id == instance.PriorityId);
                }
                // A null creator or updater id leaves that user unset, as for the assignee.
                instance.CreatedBy = instance.CreatedById != null ? dictionary[instance.CreatedById] : null;
                // The dictionary indexer can't miss here, because every non-null id of every
                // instance was added above.
                instance.UpdatedBy = instance.UpdatedById != null ? dictionary[instance.UpdatedById] : null;
                if (instance.AssigneeId != null)
                {
                    instance.Assignee = dictionary[instance.AssigneeId];
                }
                // Without a matching form the instance's Status keeps whatever the mapper set.
                if (instance.Form != null)
                {
                    // Status is looked up only among the statuses of the instance's own form,
                    // which Localize always sets to a list.
                    instance.Status = instance.Form.FormStatuses.FirstOrDefault(s => s.Id == instance.StatusId);
                }

                if (instance.AssignedToCompanyId != null)
                {
                    // Company, module and phase follow the same rule as priority: they are
                    // resolved only when the id is set, and they are null if the project has no
                    // match.
                    instance.AssignedToCompany = project.Companies.FirstOrDefault(c => c.Id == instance.AssignedToCompanyId);
                }
                if (instance.ModuleId != null)
                {
                    instance.Module = project.Modules.FirstOrDefault(c => c.Id == instance.ModuleId);
                }
                if (instance.PhaseId != null)
                {
                    instance.Phase = project.Phases.FirstOrDefault(c => c.Id == instance.PhaseId);
                }

            }

            return formInstances;
        }

        public async Task<List<Priority>> GetPriorities(Project project, string token)
        {
            _fc1Logger.Information(FC1LoggerForWhat.Elastic, "FormInstanceService/GetPriorities");
            List<Priority> priorities = new List<Priority>();
            // The locale is read before the request and applied to every priority.
            string locale = _multiLanguagesService.GetApiLanguage();
            string apiPrioritiesEndPoint = string.Format(_pluginContextService.GetApiEndPoint("apiGetProjectFormInstancePriorities"), project.Id);
            string jsonResult = await _readDataFromMicroServices.GetDatas(apiPrioritiesEndPoint, token, "priorities");
            if (jsonResult != null)
            {
                List<PriorityDto> priorityDtos = JsonConvert.DeserializeObject<List<PriorityDto>>(jsonResult);
                // Each Dto is mapped first, and that model is then handed with the Dto to the
                // shared Localize on _readDataFromMicroServices.
                priorities = priorityDtos.Select(e => _readDataFromMicroServices.Localize(e, _mapper.Map<Priority>(e), locale)).ToList();
            }

            _fc1Logger.Information(FC1LoggerForWhat.Elastic, $"FormInstanceService/GetPriorities found {priorities.Count} priorities");
            return priorities;

        }

        public async Task<List<Form>> GetForms(Project project, string token)
        {
            _fc1Logger.Information(FC1LoggerForWhat.Elastic, "FormInstanceService/GetForms");
            List<Form> forms = new List<Form>();
            string locale = _multiLanguagesService.GetApiLanguage();
            string apiFormsEndPoint = string.Format(_pluginContextService.GetApiEndPoint("apiGetProjectForms"), project.Id);
            string jsonResult = await _readDataFromMicroServices.GetDatas(apiFormsEndPoint, token, "forms");
            if (jsonResult != null)
            {
                List<FormDto> formDtos = JsonConvert.DeserializeObject<List<FormDto>>(jsonResult);
                // The private Localize below maps each form and also builds its localized status
                // list.
                forms = formDtos.Select(e => Localize(e,locale)).ToList();
            }
            _fc1Logger.Information(FC1LoggerForWhat.Elastic, $"FormInstanceService/GetForms found {forms.Count} forms");
            return forms;

        }

        /// <summary>
        /// Maps the Dto, then picks the name and the description whose Locale exactly equals the
        /// given locale. If no translation matches, the mapped values stay. If several match, the
        /// last one in the list wins, because the loop doesn't stop at the first match.
        /// </summary>
        private Form Localize(FormDto dto, string locale)
        {
            Form model = _mapper.Map<Form>(dto);

            if (dto.Names != null && dto.Names.Transations != null && dto.Names.Transations.Count > 0)
            {
                foreach (TranslationDto t in dto.Names.Transations)
                {
                    if (t.Locale == locale)
                        model.LocalizedName = t.Name;
                }
            }

            if (dto.Descriptions != null && dto.Descriptions.Transations != null && dto.Descriptions.Transations.Count > 0)
            {
                foreach (TranslationDto t in dto.Descriptions.Transations)
                {
                    if (t.Locale == locale)
                        model.LocalizedDescription = t.Name;
                }
            }
            // FormStatuses is always replaced with a new list, empty when the Dto has none, so
            // CompleteFormInstances can search it without a null check.
            model.FormStatuses = new List<Status>();
            if (dto.FormStatuses != null && dto.FormStatuses.Any())
            {
                foreach (var item in dto.FormStatuses)
                {
                    // Each status gets the same locale treatment as priorities, through the shared
                    // Localize helper.
                    Status status = this._readDataFromMicroServices.Localize(item, _mapper.Map<Status>(item), locale);
                    model.FormStatuses.Add(status);
                }
            }

            return model;
        }

        /// <summary>
        /// Only _pluginContextService and _mapper are set here, so the logger, user, language and
        /// read services stay null for an instance built this way.
        /// </summary>
        public FormInstanceService(IPluginContextService pluginContextService, IMapper mapper)
        {
            this._pluginContextService = pluginContextService;
            this._mapper = mapper;
        }

        public async Task<List<FormInstance>> GetFormInstanceCount(Project project, string token)
        {
            _fc1Logger.Information(FC1LoggerForWhat.Elastic, "FormInstanceService/GetFormInstanceCount");
            List<FormInstance> forminstances = new List<FormInstance>();
            string apiFormInstnaceEndPoint = string.Format(_pluginContextService.GetApiEndPoint("apiGetPlanFormInstanceEndPoint"), project.Id);
            // Unlike the other methods, this one builds its own client and reads the raw response,
            // which is expected to have status OK.
            var client = _readDataFromMicroServices.CreateHttpClient(apiFormInstnaceEndPoint, token);
            // The body is parsed as a JObject and only its "form_instances" property is
            // deserialized. The instances are mapped but neither filtered by Enabled nor
            // completed, so disabled ones are counted and reference properties stay unresolved.
            forminstances = JsonConvert.DeserializeObject<List<FormInstanceDto>>(JsonConvert.DeserializeObject<JObject>(await _readDataFromMicroServices.UseHttpClient(client, apiFormInstnaceEndPoint, HttpStatusCode.OK))["form_instances"].ToString()).Select(e => this._mapper.Map<FormInstance>(e)).ToList();
            _fc1Logger.Information(FC1LoggerForWhat.Elastic, $"FormInstanceService/GetFormInstanceCount found {forminstances.Count}");
            return forminstances;
        }


    }
}
