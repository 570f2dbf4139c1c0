/*
 * Declares one asynchronous call that loads a project's phases using a token.
 */
using ZENVERO.Models.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace ZENVERO.BusinessLogic.Services.Interfaces
{
    public interface IPhaseService
    {
        Task<List<Phase>> GetPhase(Project project, string token);
    }
}
