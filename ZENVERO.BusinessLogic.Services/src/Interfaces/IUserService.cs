/*
 * Declares user lookups: user info by id, both asynchronously and synchronously, a delivery
 * membership check, a project's users, and a project editor check for a user id.
 */
using ZENVERO.Models.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace ZENVERO.BusinessLogic.Services.Interfaces
{
    public interface IUserService
    {
        Task<User> GetUserInfo(User currentUser, string userId);
        User GetUserInfoSync(User currentUser, string userId);
        Task<bool> IsUserFromDelivery(User user);
        Task<List<User>> GetProjectUsers(Project project, string token);
        Task<bool> IsProjectEditor(Project project, string userId, string token);
    }
}
