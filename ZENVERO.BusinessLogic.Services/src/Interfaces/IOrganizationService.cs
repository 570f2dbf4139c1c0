/*
 * Declares organization access for a user: listing organizations, reading one organization or its
 * subscription, and loading images into an observable collection. It also declares an asynchronous
 * open-rights check by organization id.
 */
using ZENVERO.Models.Models;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;

namespace ZENVERO.BusinessLogic.Services.Interfaces
{
    public interface IOrganizationService
    {
        Task<IEnumerable<Organization>> GetUserOrganizations(User user);
        Task<Subscription> GetOrganizationSubscription(User user, string OrganisationId);
        Organization GetOrganization(User user, string organizationId);
        void InitializeUri();
        /// <summary>
        /// ReadSelectedIdsList, SaveSelectedIdsList and DeleteSelectedIdsList act as read, save and
        /// delete calls on a list of string ids.
        /// </summary>
        List<string> ReadSelectedIdsList();
        void SaveSelectedIdsList(List<string> list);
        void DeleteSelectedIdsList();

        Task GetOrganizationsImages(ObservableCollection<Organization> organisations);
        Task<bool> HasRightToOpen(string organizationId);
    }
}
