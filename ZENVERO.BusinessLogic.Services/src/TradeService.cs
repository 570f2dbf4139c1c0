/*
 * Loads a project's trades and attaches common observations to them. GetTrades sends one POST per
 * observations module to a single project-level endpoint and reads the trades array from each
 * reply. It maps and localises each entry, then merges all modules and sorts the result.
 * AddCommonObs then links observations to the returned trades by id, changing those trades in
 * place.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using AutoMapper;
using ZENVERO.BusinessLogic.Extensions;
using ZENVERO.BusinessLogic.Services.Interfaces;
using ZENVERO.Languages.Services.Interfaces;
using ZENVERO.Models.Dtos;
using ZENVERO.Models.Models;
using ZENVERO.Models.Models.Enums;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ZENVERO.BusinessLogic.Services
{
  public class TradeService : ITradeService
  {
    #region Attributes
    private readonly IPluginContextService _pluginContextService;
    private readonly IMapper _mapper;
    private readonly IUserService _userService;
    private readonly IReadDataFromMicroServices _readDataFromMicroServices;
    private readonly IFC1Logger _fc1Logger;
    private readonly IMultiLanguagesService _multiLanguagesService;
    #endregion

    #region Constructors
    public TradeService(IPluginContextService pluginContextService, IMapper mapper, IMultiLanguagesService multiLanguagesService, IReadDataFromMicroServices readDataFromMicroServices,
                        IUserService userService, IFC1Logger fc1Logger)
    {
      this._pluginContextService = pluginContextService;
      this._mapper = mapper;
      this._multiLanguagesService = multiLanguagesService;
      this._userService = userService;
      this._readDataFromMicroServices = readDataFromMicroServices;
      this._fc1Logger = fc1Logger;
    }
    #endregion
    #region Methods
    /// <summary>
    /// Each request is blocked on with .Result, so all the work runs before the returned task
    /// completes. A failed request shows up, when awaited, as an AggregateException.
    /// </summary>
    public async Task<List<Trade>> GetTrades(Project project, string token)
    {
      this._fc1Logger.Information(FC1LoggerForWhat.Elastic, "TradeService/GetTrades");

      List<Trade> trades = new List<Trade>();
      string     locale = this._multiLanguagesService.GetApiLanguage();

      string projectId = project.Id;
      // The endpoint is formatted once with the project id. Modules are told apart only by the
      // ModuleId in each POST body.
      string endPoint  = string.Format(this._pluginContextService.GetApiEndPoint("apiGetProjectModuleTrades"), projectId);
      foreach (Module module in project.Modules)
      {
        // Only modules of type "Observations" are queried, so a project with none yields an empty
        // list.
        if (module.Type == "Observations")
        {
          TradeFilterDto tradeFilterDto = new TradeFilterDto
          {
            ModuleId = module.Id.ToString()
          };
          HttpWebRequest request = this._readDataFromMicroServices.CreateWebRequest(endPoint, "POST", token, tradeFilterDto);
          JObject        reply  = JsonConvert.DeserializeObject<JObject>(Task.Run(() => this._readDataFromMicroServices.UseWebResquest(request, HttpStatusCode.OK)).Result);
          string         tradesJson = reply["trades"].ToString();
          // Each TradeDto is mapped to a Trade, and Localize then receives the original DTO, that
          // Trade and the API locale; its result is what gets kept.
          List<Trade>    moduleTrades  = JsonConvert.DeserializeObject<List<TradeDto>>(tradesJson).Select(e => this._readDataFromMicroServices.Localize<Trade>(e, this._mapper.Map<Trade>(e), locale)).ToList();
          trades.AddRange(moduleTrades);
        }
      }

      // Trades from all modules are concatenated before sorting, so a trade returned by two
      // modules appears twice, ordered by Name.
      trades = trades.OrderBy(e => e.Name).ToList();
      this._fc1Logger.Information(FC1LoggerForWhat.Elastic, $"TradeService/GetTrades found {trades.Count} trades");
      return trades;
    }

    public void AddCommonObs(List<Trade> trades, List<CommonObservation> commonObservations)
    {
      foreach (CommonObservation obs in commonObservations)
      {
        Guid tradId = obs.TradeId;
        // Observations whose TradeId matches no trade are skipped. If several trades share an id,
        // only the first one receives the observation.
        Trade tradFound = trades.Where(t => t.Id == tradId).FirstOrDefault();
        if (tradFound != null)
        {
          tradFound.CommonObservations.Add(obs);
        }
      }
    }
    #endregion
  }
}
