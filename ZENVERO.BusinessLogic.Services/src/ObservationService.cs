/*
 * Loads a project's observations and observation priorities from microservice endpoints, ties each
 * observation to the project's in-memory users and reference lists, and writes edited observations
 * back with a PUT. Endpoint templates come from the plugin context and are filled with the project
 * id and, for the PUT, the observation id. GetObservations returns observations that carry only
 * ids. CompleteObservations then resolves those ids against collections the Project must already
 * hold. ModifyObservationSave does the reverse: it copies ids out of the linked objects before the
 * observation is mapped to a DTO and sent.
 */
using AutoMapper;
using ZENVERO.BusinessLogic.Services.Interfaces;
using ZENVERO.Languages.Services.Interfaces;
using ZENVERO.Models.Dtos;
using ZENVERO.Models.Models;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;

namespace ZENVERO.BusinessLogic.Services
{
    public class ObservationService : IObservationService
    {
        private readonly IPluginContextService _pluginContextService;
        private readonly IMapper _mapper;
        private readonly IMultiLanguagesService _multiLanguagesService;
        private readonly IUserService _userService;
        private readonly IReadDataFromMicroServices _readDataFromMicroServices;
        private readonly IFC1Logger _fc1Logger;

        public ObservationService(IPluginContextService pluginContextService, IMapper mapper,
            IMultiLanguagesService multiLanguagesService, IReadDataFromMicroServices readDataFromMicroServices, IUserService userService, IFC1Logger fc1Logger)
        {
            _pluginContextService = pluginContextService;
            _mapper = mapper;
            _multiLanguagesService = multiLanguagesService;
            _userService = userService;
            _readDataFromMicroServices = readDataFromMicroServices;
            _fc1Logger = fc1Logger;
        }


        public async Task<List<Observation>> GetObservations(Project project, string token)
        {
            _fc1Logger.Information(FC1LoggerForWhat.Elastic, $"ObservationService/GetObservations");
            // Starts as an empty list, so a null response returns an empty list rather than null.
            List<Observation> observations = new List<Observation>();
            string id = project.Id;
            // string.Format fills the endpoint template, using the project id as argument 0.
            string uri = string.Format(_pluginContextService.GetApiEndPoint("apiGetPlanObservationsEndPoint"), id);
            string data = await _readDataFromMicroServices.GetDatas(uri, token, "observations");
            if (data != null)
            {
                // Every DTO is mapped first and filtered afterwards, so only observations whose
                // Enabled is true are kept. For example, 5 DTOs with 2 disabled give 3
                // observations.
                List<ObservationDto> observationDtos = JsonConvert.DeserializeObject<List<ObservationDto>>(data);
                // some observations are deleted but not hidden : do not read deleted observations
                observations = observationDtos.Select(e => _mapper.Map<Observation>(e)).Where(o => o.Enabled == true).ToList();
            }
            _fc1Logger.Information(FC1LoggerForWhat.Elastic, $"ObservationService/GetObservations found {observations.Count} observations");
            return observations;
        }

        /// <summary>
        /// The project must already hold its Members, statuses, priorities and other reference
        /// lists, because every id is resolved against them in memory. The same list is returned,
        /// with its objects changed in place.
        /// </summary>
        public async Task<List<Observation>> CompleteObservations(Project project, List<Observation> observations, User currentUser)
        {
            _fc1Logger.Information(FC1LoggerForWhat.Elastic, $"ObservationService/CompleteObservations");
            // First Create a dictionnary so we can find quickly the matching user for a User Id
            Dictionary<string, User> dico = new Dictionary<string, User>();
            // Members without an FcUserId are skipped. If two members share one FcUserId,
            // Dictionary.Add throws ArgumentException.
            foreach (var user in project.Members)
            {
                if (user.FcUserId != null)
                {
                    dico.Add(user.FcUserId, user);
                }
            }

            // Then for each observation, set the right user (to avoid to have multiple instance of the user in memory)
            foreach (Observation observation in observations)
            {
                // A null creator or updater id leaves that user unset, as for the assignee.
                if (observation.CreatedById != null && dico.ContainsKey(observation.CreatedById))
                {
                    observation.CreatedBy = dico[observation.CreatedById];
                }

                if (observation.UpdatedById != null && dico.ContainsKey(observation.UpdatedById))
                {
                    observation.UpdatedBy = dico[observation.UpdatedById];
                }

                if (observation.AssignedToId != null && dico.ContainsKey(observation.AssignedToId))
                    observation.AssignedTo = dico[observation.AssignedToId];

                // Status and Priority are assigned even when nothing matches, so an unknown
                // StatusId or PriorityId leaves them null. ModifyObservationSave later reads
                // Status.Id and Priority.Id without a check.
                observation.Status = project.ObservationStatus.FirstOrDefault(s => s.Id == observation.StatusId);
                observation.Priority = project.ObservationPriorities.FirstOrDefault(p => p.Id == observation.PriorityId);
                // The links below are set only when their id is present. A missing id leaves
                // whatever object the property already held; it is not cleared.
                if (observation.CommonObservationId.HasValue)
                {
                    observation.CommonObservation = project.CommonObs.FirstOrDefault(c => c.Id == observation.CommonObservationId);
                }

                if (observation.AssignedToCompanyId != null)
                {
                    observation.AssignedToCompany = project.Companies.FirstOrDefault(c => c.Id == observation.AssignedToCompanyId);
                }
                if (observation.TradeId.HasValue)
                {
                    observation.Trade = project.Trades.FirstOrDefault(c => c.Id == observation.TradeId);
                }

                if (observation.ModuleId.HasValue)
                {
                    observation.Module = project.Modules.FirstOrDefault(c => c.Id == observation.ModuleId);
                }

                if (observation.PhaseId.HasValue)
                {
                    observation.Phase = project.Phases.FirstOrDefault(c => c.Id == observation.PhaseId);
                }

            }
            return observations;
        }

        /// <summary>
        /// Returns an empty list when the endpoint gives no data. Each mapped Priority is passed,
        /// together with its DTO and the API language, to Localize, and the list holds what
        /// Localize returns.
        /// </summary>
        public async Task<List<Priority>> GetPriorities(Project project, string token)
        {
            _fc1Logger.Information(FC1LoggerForWhat.Elastic, $"ObservationService/GetPriorities");
            List<Priority> priorities = new List<Priority>();
            string locale = _multiLanguagesService.GetApiLanguage();
            string id = project.Id;
            string uri = string.Format(_pluginContextService.GetApiEndPoint("apiGetProjectObservationPriorities"), id);
            string data = await _readDataFromMicroServices.GetDatas(uri, token, "priorities");
            if (data != null)
            {
                List<PriorityDto> priorityDtos = JsonConvert.DeserializeObject<List<PriorityDto>>(data);
                priorities = priorityDtos.Select(e => _readDataFromMicroServices.Localize(e, _mapper.Map<Priority>(e), locale)).ToList();
            }
            _fc1Logger.Information(FC1LoggerForWhat.Elastic, $"ObservationService/GetPriorities found {priorities.Count} priorities");
            return priorities;
        }

        /// <summary>
        /// Copies ids from the linked objects before mapping, so the PUT body matches the current
        /// links. The argument is changed in place even if the request fails. The returned
        /// Observation is a separate object mapped from the response.
        /// </summary>
        public async Task<Observation> ModifyObservationSave(Project project, Observation observation, string token)
        {
            _fc1Logger.Information(FC1LoggerForWhat.Elastic, $"ObservationService/SaveObservation");
            string uri = string.Format(_pluginContextService.GetApiEndPoint("apiPutObservationsEndPoint"), project.Id, observation.Id);
            // Set before mapping so that the DTO carries the client's UTC save time.
            observation.ClientUpdatedAt = DateTime.UtcNow;
            // Status and Priority must be set, because unlike the optional links below they are
            // dereferenced without a null check.
            observation.StatusId = observation.Status.Id;
            observation.PriorityId = observation.Priority.Id;
            if (observation.Phase != null)
            {
                observation.PhaseId = observation.Phase.Id;
            }
            else
            {
                // A removed link is sent as a null id, so clearing the phase writes a null PhaseId
                // into the request body.
                observation.PhaseId = null;
            }
            if (observation.AssignedToCompany != null)
            {
                observation.AssignedToCompanyId = observation.AssignedToCompany.Id;
            }
            else
            {
                observation.AssignedToCompanyId = null;
            }

            if (observation.AssignedTo != null)
            {
                // The assignee is identified by FcUserId, the same key CompleteObservations uses
                // to look up members.
                observation.AssignedToId = observation.AssignedTo.FcUserId;
            }
            else
            {
                observation.AssignedToId = null;
            }
            if (observation.Trade != null)
            {
                observation.TradeId = observation.Trade.Id;
            }
            else
            {
                observation.TradeId = null;
            }
            if (observation.CommonObservation != null)
            {
                observation.CommonObservationId = observation.CommonObservation.Id;
            }
            else
            {
                observation.CommonObservationId = null;
            }
            
            ObservationDto observationDto = _mapper.Map<ObservationDto>(observation);
            HttpWebRequest webRequest = _readDataFromMicroServices.CreateWebRequest(uri, "PUT", token, observationDto);
            try
            {
                // HttpStatusCode.OK is passed as the status the response is expected to have.
                string data = await _readDataFromMicroServices.UseWebResquest(webRequest, HttpStatusCode.OK);
                ObservationDto updatedObservationDto = JsonConvert.DeserializeObject<ObservationDto>(data);
                return _mapper.Map<Observation>(updatedObservationDto);
            }
            catch (Exception ex)
            {
                // The error is logged and then rethrown with its original stack trace, so callers
                // still see the failure.
                _fc1Logger.Error(FC1LoggerForWhat.Elastic, ex, $"ObservationService/SaveObservation");
                throw;
            }
        }
    }
}
