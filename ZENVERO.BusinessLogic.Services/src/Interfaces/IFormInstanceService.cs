/*
 * Declares asynchronous, token-based form queries: form instances for the current user,
 * priorities, and a count call that returns a list.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using ZENVERO.Models.Models;

namespace ZENVERO.BusinessLogic.Services.Interfaces
{
  public interface IFormInstanceService
  {
    Task<List<FormInstance>> GetFormInstance(Project project, string token, User currentUser);

    Task<List<Priority>> GetPriorities(Project project, string token);

    Task<List<FormInstance>> GetFormInstanceCount(Project project, string token);
  }
}
