/*
 * Declares asynchronous lookups of a project's statuses and of the next statuses for a given
 * status.
 */
using ZENVERO.Models.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace ZENVERO.BusinessLogic.Services.Interfaces
{
    public interface IObservationsStatusService
    {
        Task<List<Status>> GetStatus(Project project, string token);
        Task<List<Status>> GetNextStatus(Project project, Status status, string token);
    }
}
