/*
 * Fetches a project's common observations from a microservice and returns them as localized
 * models. GetCommonObservations fills the project id into the configured endpoint template, reads
 * the raw JSON through IReadDataFromMicroServices under the "common_observations" key, and
 * deserializes it into DTOs. Each DTO is mapped with AutoMapper. Localize then receives the DTO,
 * its mapped model and the API language, and its return value is what lands in the list. A null
 * response yields an empty list rather than null.
 */
using AutoMapper;
using ZENVERO.BusinessLogic.Services.Interfaces;
using ZENVERO.Languages.Services.Interfaces;
using ZENVERO.Models.Dtos;
using ZENVERO.Models.Models;
using Newtonsoft.Json;

namespace ZENVERO.BusinessLogic.Services
{

    public class CommonObsService : ICommonObsService
    {
        private readonly IPluginContextService _pluginContextService;
        private readonly IMapper _mapper;
        private readonly IUserService _userService;
        private readonly IReadDataFromMicroServices _readDataFromMicroServices;
        private readonly IFC1Logger _fc1Logger;
        private readonly IMultiLanguagesService _multiLanguagesService;

        public CommonObsService(IPluginContextService pluginContextService, IMapper mapper, IMultiLanguagesService multiLanguagesService, IReadDataFromMicroServices readDataFromMicroServices, IUserService userService, IFC1Logger fc1Logger)
        {
            _pluginContextService = pluginContextService;
            _mapper = mapper;
            _multiLanguagesService = multiLanguagesService;
            _userService = userService;
            _readDataFromMicroServices = readDataFromMicroServices;
            _fc1Logger = fc1Logger;
        }
        public async Task<List<CommonObservation>> GetCommonObservations(Project project, string token)
        {
            _fc1Logger.Information(FC1LoggerForWhat.Elastic, "CommonObsService/GetCommonObservations");

            List<CommonObservation> commonObs = new List<CommonObservation>();
            // The locale is read once per call and applied to every observation in the batch.
            var locale = _multiLanguagesService.GetApiLanguage();

            var projectId = project.Id;
            var url = string.Format(_pluginContextService.GetApiEndPoint("apiGetProjectCommonObservations"), projectId);


            var stringData = await _readDataFromMicroServices.GetDatas(url, token, "common_observations");
            
            // With no data the list keeps its initial empty value, so the log below reports 0 and
            // the caller gets an empty list.
            if(stringData != null)
            {
                var dtos = JsonConvert.DeserializeObject<List<CommonObservationDto>>(stringData);
                commonObs = dtos.Select(e => _readDataFromMicroServices.Localize(e, _mapper.Map<CommonObservation>(e), locale)).ToList();
            }

            _fc1Logger.Information(FC1LoggerForWhat.Elastic, $"CommonObsService/GetCommonObservations found {commonObs.Count} commonObs");

            return commonObs;
        }

    }
}
