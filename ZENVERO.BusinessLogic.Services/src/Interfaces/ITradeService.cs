/*
 * Declares loading a project's trades asynchronously and adding a list of common observations to a
 * list of trades.
 */
using ZENVERO.Models.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace ZENVERO.BusinessLogic.Services.Interfaces
{
    public interface ITradeService
    {
        Task<List<Trade>> GetTrades(Project project, string token);
        void AddCommonObs(List<Trade> trades, List<CommonObservation> commonObservations);
    }
}
