/*
 * Builds a project's module list from two backend endpoints. Both responses are deserialized into
 * ModuleDto lists, mapped to Module with AutoMapper and localized to the API language, then
 * filtered, merged and sorted by Order. The first endpoint contributes only enabled modules of
 * type "Observations"; the second contributes every enabled module.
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
using System.Threading.Tasks;

namespace ZENVERO.BusinessLogic.Services
{
    public class ModulesService : IModulesService
    {
        private readonly IPluginContextService _pluginContextService;
        private readonly IMapper _mapper;
        private readonly IMultiLanguagesService _multiLanguagesService;
        private readonly IUserService _userService;
        private readonly IReadDataFromMicroServices _readDataFromMicroServices;
        private readonly IFC1Logger _fc1Logger;

        public ModulesService(IPluginContextService pluginContextService, IMapper mapper, IMultiLanguagesService multiLanguagesService, IReadDataFromMicroServices readDataFromMicroServices, IUserService userService, IFC1Logger fc1Logger)
        {
            _pluginContextService = pluginContextService;
            _mapper = mapper;
            _multiLanguagesService = multiLanguagesService;
            _userService = userService;
            _readDataFromMicroServices = readDataFromMicroServices;
            _fc1Logger = fc1Logger;
        }
        /// <summary>
        /// A null response from either endpoint is skipped, so if both are null the result is an
        /// empty list rather than an error.
        /// </summary>
        public async Task<List<Module>> GetModules(Project project, string token)
        {
            _fc1Logger.Information(FC1LoggerForWhat.Elastic,"ModulesService/GetModules", Array.Empty<string>());
            var modules = new List<Module>();
            var locale = _multiLanguagesService.GetApiLanguage();
            var projectId = project.Id;
            // FIRST LOAD MODULES
            var url = string.Format(_pluginContextService.GetApiEndPoint("apiGetModulesEndPoint"), projectId);
            var result = await _readDataFromMicroServices.GetDatas(url, token, "modules");
            if (result != null)
            {
                var mods = JsonConvert.DeserializeObject<List<ModuleDto>>(result);
                modules = mods.Select(e => _readDataFromMicroServices.Localize<Module>(e, _mapper.Map<Module>(e), locale)) .ToList();
                // The type test is an exact, case-sensitive match on "Observations".
                modules = modules.Where(m => m.Type == "Observations" && m.Enabled).ToList();
            }
            // NEW MODULES
            var urlV2 = string.Format(_pluginContextService.GetApiEndPoint("apiGetModulesEndPointV2"), projectId);
            var resultV2 = await _readDataFromMicroServices.GetDatas(urlV2, token, "modules");
            if (resultV2 != null)
            {
                var modsV2 = JsonConvert.DeserializeObject<List<ModuleDto>>(resultV2);
                var modulesV2 = modsV2.Select(e => _readDataFromMicroServices.Localize<Module>(e, _mapper.Map<Module>(e), locale)).ToList();
                // No type filter is applied here, so a V2 module of any type is kept as long as it
                // is enabled.
                modulesV2 = modulesV2.Where(m =>  m.Enabled).ToList();
                modules.AddRange(modulesV2);
            }

            // OrderBy is a stable sort, so modules with equal Order keep first-endpoint entries
            // ahead of V2 ones. Example: Order values 2 and 1 from the first endpoint and 1 from
            // V2 give first-endpoint 1, then V2 1, then first-endpoint 2.
            modules = modules.OrderBy(m => m.Order).ToList();
            _fc1Logger.Information(FC1LoggerForWhat.Elastic,$"ModulesService/GetModules found {modules.Count} modules", Array.Empty<string>());
            return modules;
        }

    }
}
