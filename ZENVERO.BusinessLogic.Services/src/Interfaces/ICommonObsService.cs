/*
 * Declares how a project's common observations are fetched asynchronously, using the caller's
 * token.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using ZENVERO.Models.Models;

namespace ZENVERO.BusinessLogic.Services.Interfaces
{
  public interface ICommonObsService
  {
    Task<List<CommonObservation>> GetCommonObservations(Project project, string token);
  }
}
