/*
 * Declares one asynchronous call that loads a project's modules using a token.
 */
using ZENVERO.Models.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace ZENVERO.BusinessLogic.Services.Interfaces
{
    public interface IModulesService
    {
        Task<List<Module>> GetModules(Project project, string token);
    }
}
