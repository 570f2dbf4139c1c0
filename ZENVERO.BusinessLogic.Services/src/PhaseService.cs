/*
 * Fetches a project's phases from a microservice, turns each returned DTO into a localized Phase
 * and returns them sorted by Order. The endpoint comes from plugin configuration with the project
 * id filled in, and the JSON response is read with Newtonsoft.Json and mapped with AutoMapper.
 * Entry and the number of phases found are logged.
 */
using ZENVERO.BusinessLogic.Services.Interfaces;
using ZENVERO.Languages.Services.Interfaces;
using ZENVERO.Models.Dtos;
using ZENVERO.Models.Models;
using Newtonsoft.Json;
using AutoMapper;
using System.Threading.Tasks;
using System.Linq;
using System.Collections.Generic;
using System;
using System.Text.Json;
using Serilog;

namespace ZENVERO.BusinessLogic.Services;

public class PhaseService : IPhaseService
{
    private readonly IPluginContextService _pluginContextService;
    private readonly IMapper _mapper;
    private readonly IMultiLanguagesService _multiLanguagesService;
    private readonly IUserService _userService;

    private readonly IReadDataFromMicroServices _readDataFromMicroServices;
    private readonly IFC1Logger _fc1Logger;

    public PhaseService(IPluginContextService pluginContextService, IMapper mapper, IMultiLanguagesService multiLanguagesService, IReadDataFromMicroServices readDataFromMicroServices, IUserService userService, IFC1Logger fC1Logger)
    {
        _pluginContextService = pluginContextService;
        _mapper = mapper;
        _multiLanguagesService = multiLanguagesService;
        _userService = userService;
        _readDataFromMicroServices = readDataFromMicroServices;
        _fc1Logger = fC1Logger;
    }

    public async Task<List<Phase>> GetPhase(Project project, string token)
    {
        _fc1Logger.Information(FC1LoggerForWhat.Elastic, "PhaseService/GetPhase");
        var phases = new List<Phase>();
        var ordered = new List<Phase>();

        var projectId = project.Id;
        // The configured endpoint is used as a format string, so a {0} placeholder in it receives
        // the project id.
        string getPhasesUrl = string.Format(_pluginContextService.GetApiEndPoint("apiGetPhasesEndPoint"), projectId);

        string resultPhases = await _readDataFromMicroServices.GetDatas(getPhasesUrl, token, "phases");
        // A null response skips all mapping, so the caller gets an empty list rather than null.
        if (resultPhases != null)
        {
            var locale = _multiLanguagesService.GetApiLanguage();
            var phasesDtos = JsonConvert.DeserializeObject<List<PhaseDto>>(resultPhases);
            // Localize gets the source DTO, its mapped Phase and the locale, and its result is
            // what the list keeps.
            phases = phasesDtos.Select(e => _readDataFromMicroServices.Localize(e, _mapper.Map<Phase>(e), locale)).ToList();
            // OrderBy is stable, so phases with equal Order stay in response order.
            ordered = phases.OrderBy(e => e.Order).ToList();
        }
        _fc1Logger.Information(FC1LoggerForWhat.Elastic, $"PhaseService/GetPhase found {phases.Count} phases");
        return ordered;

    }
}
