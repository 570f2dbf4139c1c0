/*
 * Shows the signed-in account and signs it out. Initialize points the login service at the user's
 * own data center and copies image, email and name from CurrentUser into plain properties, raising
 * their notifications by hand. Sign-out happens through Logout after a Yes confirmation or when
 * the browser reports the /logoutCallback path; both clear Project.Instance and close the dialog
 * with true.
 */
using Caliburn.Micro;
using BELNOVIK.Switch.Utils.Extensions;
using ZENVERO.Models.Models;
using ZENVERO.Languages.Services.Interfaces;
using ZENVERO.BusinessLogic.Services.Interfaces;
using ZENVERO.BusinessLogic.Utils.Services.Belnovik.Interfaces;
using ZENVERO.Utils.ViewModels;
using System.Windows;

namespace ZENVERO.CommonViews.ViewModels.Authentication
{
    public class LogoutViewModel : ViewModelBase
    {
        readonly IMultiLanguagesService _multiLanguagesService;
        readonly ILoginService _loginService;
        readonly IPluginContextService _pluginContextService;

        public string AccountImage { get; set; }
        public string AccountEmail { get; set; }
        public string AccountName { get; set; }

        public LogoutViewModel(
            IWindowManager windowManager,
            IMultiLanguagesService multiLanguagesService,
            ILoginService loginService,
            IPluginContextService pluginContextService
            )
            : base(windowManager)
        {
            _multiLanguagesService = multiLanguagesService;
            _loginService = loginService;
            _pluginContextService = pluginContextService;
        }

        public void Initialize()
        {
            // The data center comes from the stored user, not from settings.
            _loginService.SetUserDataCenter(_loginService.CurrentUser.DataCenter);
            AccountImage = _loginService.CurrentUser.ImageFile;
            AccountEmail = _loginService.CurrentUser.Email;
            AccountName = _loginService.CurrentUser.Name;
            OnPropertyChanged("AccountImage");
            OnPropertyChanged("AccountEmail");
            OnPropertyChanged("AccountName");
        }

        public void Logout()
        {
            string msg = _multiLanguagesService.GetString("LoginLogoutMsg4");
            string caption = _multiLanguagesService.GetString("LoginLogout");

            var result = MessageBox.Show(msg, caption, MessageBoxButton.YesNo);
            // Any answer other than Yes, including closing the box, leaves the user signed in.
            if (result != MessageBoxResult.Yes)
                return;

            _loginService.Logout();

            Project.Instance = null;
            DialogResult = true;
        }

        public void Edit()
        {
            MessageBox.Show("edit");
        }

        public void Close()
        {
            DialogResult = true;
        }

        public void ThenBroswerNaviting(string urlPath, string urlFragment)
        {
            // Other navigations are ignored; on the callback the current user is reinitialized and
            // saved before the dialog closes.
            if (urlPath == "/logoutCallback")
            {
                Project.Instance = null;
                _loginService.InitCurrentUser();
                _loginService.Save();
                DialogResult = true;
            }
        }

        public string GetTempPath()
        {
            return _pluginContextService.GetBrowserTempPath();
        }
    }
}
