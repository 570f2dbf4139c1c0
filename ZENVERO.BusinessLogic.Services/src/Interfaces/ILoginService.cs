/*
 * Declares the login contract: a settable CurrentUser plus calls for login by name and password,
 * by ssoId or by SSO client, logout, auto-login and loading user info. GetUserInfo and AutoLogin
 * are asynchronous; the rest are synchronous.
 */
using ZENVERO.Models.Models;
using System.Threading.Tasks;

namespace ZENVERO.BusinessLogic.Services.Interfaces
{
    public interface ILoginService
    {
        //property
        User CurrentUser { get; set; }

        //method
        void Save();
        void SetUserDataCenter(string dataCenter);
        void InitCurrentUser();
        void Login(string loginName, string password);
        void LoginWithSSo(string ssoId);
        void SetUserConnectionMode(string connexion);
        Task GetUserInfo();
        Task AutoLogin();
        void Logout();
        string VerifySSOClient(string loginName);
        string GetSSOClient(string loginName);
        /// <summary>
        /// Takes an idp value as well as the ssoId, unlike LoginWithSSo.
        /// </summary>
        void LoginWithSSoClient(string loginName, string idp, string ssoId);
    }
}
