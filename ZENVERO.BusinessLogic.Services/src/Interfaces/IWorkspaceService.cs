/*
 * Declares listing an organization's workspaces with a token, plus save, read and delete calls for
 * a per-organization list of selected Guids.
 */
using ZENVERO.Models.Models;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace ZENVERO.BusinessLogic.Services.Interfaces
{
    public interface IWorkspaceService
    {
        Task<IEnumerable<Workspace>> GetAllWorkspaces(Organization organization, string token);

        void SaveSelected(Organization orga, List<Guid> selected);
        List<Guid> ReadSelected(Organization orga);
        void DeleteSelected(Organization orga);
    }
}
