/*
 * Loads a project's observation statuses and, for each one, the statuses it can move to next. Both
 * requests use the same flow: an endpoint template from the plugin context is formatted with ids,
 * the JSON is deserialized into DTOs, and each mapped Status is passed with its DTO and the API
 * language to Localize. GetStatus calls GetNextStatus once per status and stores the result in
 * ToStatuses.
 */
using AutoMapper;
using ZENVERO.BusinessLogic.Services.Interfaces;
using ZENVERO.Languages.Services.Interfaces;
using ZENVERO.Models.Dtos;
using ZENVERO.Models.Models;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

namespace ZENVERO.BusinessLogic.Services
{
    public class ObservationsStatusService : IObservationsStatusService
    {
        private readonly IPluginContextService _pluginContextService;
        private readonly IMapper _mapper;
        private readonly IMultiLanguagesService _multiLanguagesService;
        private readonly IUserService _userService;
        private readonly IReadDataFromMicroServices _readDataFromMicroServices;
        private readonly IFC1Logger _fc1Logger;

        public ObservationsStatusService(IPluginContextService pluginContextService, IMapper mapper,
            IMultiLanguagesService multiLanguagesService, IReadDataFromMicroServices readDataFromMicroServices, IUserService userService, IFC1Logger fc1Logger)
        {
            _pluginContextService = pluginContextService;
            _mapper = mapper;
            _multiLanguagesService = multiLanguagesService;
            _userService = userService;
            _readDataFromMicroServices = readDataFromMicroServices;
            _fc1Logger = fc1Logger;
        }

        public async Task<List<Status>> GetStatus(Project project, string token)
        {
            _fc1Logger.Information(FC1LoggerForWhat.Elastic, $"ObservationStatusService/GetStatus");
            List<Status> status = new List<Status>();
            string locale = _multiLanguagesService.GetApiLanguage();
            string id = project.Id;
            string uri = string.Format(_pluginContextService.GetApiEndPoint("apiGetProjectStatus"), id);
            string data = await _readDataFromMicroServices.GetDatas(uri, token, "statuses");
            if (data != null)
            {
                List<StatusDto> statusDtos = JsonConvert.DeserializeObject<List<StatusDto>>(data);
                status = statusDtos.Select(e => _readDataFromMicroServices.Localize(e, _mapper.Map<Status>(e), locale)).ToList();

                // Each next-status request is awaited in turn, so N statuses cost N+1 calls. If
                // the request for one status fails, that status gets an empty ToStatuses list and
                // the rest of the load continues.
                foreach (Status s in status)
                {
                    try
                    {
                        // The catch below handles any exception, not only server errors.
                        s.ToStatuses = await GetNextStatus(project, s, token);
                    }
                    catch
                    {
                        // In case of 500 error
                        s.ToStatuses = new List<Status>();
                    }
                }
            }
            _fc1Logger.Information(FC1LoggerForWhat.Elastic, $"ObservationStatusService/GetStatus found {status.Count} status");
            return status;
        }

        public async Task<List<Status>> GetNextStatus(Project project, Status status, string token)
        {
            _fc1Logger.Information(FC1LoggerForWhat.Elastic, $"ObservationStatusService/GetNextStatus");
            List<Status> toStatus = new List<Status>();
            string locale = _multiLanguagesService.GetApiLanguage();
            string id = project.Id;
            string uri = string.Format(_pluginContextService.GetApiEndPoint("apiGetProjectNextStatus"), id, status.Id);
            string data = await _readDataFromMicroServices.GetDatas(uri, token, "statuses");
            if (data != null)
            {
                List<StatusDto> statusDtos = JsonConvert.DeserializeObject<List<StatusDto>>(data);
                toStatus = statusDtos.Select(e => _readDataFromMicroServices.Localize(e, _mapper.Map<Status>(e), locale)).ToList();
            }
            // Sorted by ascending Position. A null response gives an empty list, never null.
            return toStatus.OrderBy(s => s.Position).ToList();
        }
    }
}
