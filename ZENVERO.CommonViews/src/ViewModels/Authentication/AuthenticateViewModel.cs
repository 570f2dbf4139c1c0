/*
 * Drives a multi-panel sign-in dialog: panel 1 takes an email, panel 2 a password, panel 3 runs a
 * provider sign-in and panel 9 shows the result. Everything hinges on DialogState, whose setter
 * raises notifications for the panel flags and, on entering 3 or 9, runs InitPanel3 or InitPanel9,
 * so assigning the state is what moves the flow forward. NextPanel picks the next state from the
 * current one and from ILoginService results, and DialogState9Error carries the outcome code that
 * InitPanel9 turns into localized texts. Closing saves the login only for a successful outcome and
 * otherwise calls InitCurrentUser.
 */
using System;
using System.Net.Http;
using ZENVERO.BusinessLogic.Services;
using ZENVERO.BusinessLogic.Services.Interfaces;
using ZENVERO.BusinessLogic.Utils.Models.Belnovik;
using BELNOVIK.Switch.Utils.Extensions;
using ZENVERO.Languages.Services.Interfaces;
using ZENVERO.BusinessLogic.Utils.Services.Belnovik.Interfaces;
using ZENVERO.Utils.ViewModels;
using IWindowManager = Caliburn.Micro.IWindowManager;
using Environment = ZENVERO.Models.Models.Enums.Environment;
using System.Net.Mail;
using System.Windows;
using System.Diagnostics;

namespace ZENVERO.CommonViews.ViewModels.Authentication
{
    public class AuthenticateViewModel : ViewModelBase
    {
        readonly IMultiLanguagesService _multiLanguagesService;
        readonly ILoginService _loginService;
        readonly IPluginContextService _pluginContextService;
        readonly ISettingsService _settingsService;
        readonly IFC1Logger _fc1Logger;

        Software _software;
        string _dataCenter;
        /// <summary>
        /// Starts at 1 so the email panel shows first; the other states used are 2 (password), 3
        /// (provider sign-in) and 9 (result).
        /// </summary>
        int _dialogState = 1;
        /// <summary>
        /// Outcome code read by InitPanel9, AfterError and Closing: 0 success, 1 refused password,
        /// 2 inactive account, 3 failed user info, 4 no user id, 5 failed sign-in request.
        /// </summary>
        int _dialogState9Error = 0;
        string _email = "";
        string _password;
        /// <summary>
        /// Null means no error, which is exactly what HasErrors tests.
        /// </summary>
        string _errorPasswordConnexion = null;

        /// <summary>
        /// Provider key set by the LoginSSO methods just before entering panel 3, where InitPanel3
        /// passes it to LoginWithSSo.
        /// </summary>
        string SSOName = "";

        public AuthenticateViewModel(
            IWindowManager windowManager,
            IMultiLanguagesService multiLanguagesService,
            ILoginService loginService,
            IPluginContextService pluginContextService,
            ISettingsService settingsService,
            IFC1Logger fc1Logger
        )
            : base(windowManager)
        {
            _multiLanguagesService = multiLanguagesService;
            _loginService = loginService;
            _pluginContextService = pluginContextService;
            _settingsService = settingsService;
            // With the Debug setting on, the dialog starts on staging, otherwise on production;
            // sandbox is reached only through InitializeServicePathSandbox.
            _dataCenter = _settingsService.Debug ? "staging" : "production";
            _fc1Logger = fc1Logger;
        }

        #region Cycle de vie
        public void Initialize()
        {
            // Initialize must run before the dialog is used so that both the login service and the
            // plugin context point at the chosen data center.
            _loginService.SetUserDataCenter(_dataCenter);
            Software = _settingsService.Software;
            InitDataCenter();
        }

        private void InitDataCenter()
        {
            _loginService.SetUserDataCenter(_dataCenter);
            // Only the three known names are mapped; any other string leaves the plugin context's
            // environment unchanged, although the login service has already received it.
            switch (_dataCenter)
            {
                case "sandbox":
                    _pluginContextService.SetDataCenter(Environment.Sandbox);
                    break;
                case "staging":
                    _pluginContextService.SetDataCenter(Environment.Staging);
                    break;
                case "production":
                    _pluginContextService.SetDataCenter(Environment.Production);
                    break;
            }
        }

        public void InitializeServicePathSandbox()
        {
            // Going through the DataCenter property notifies the view before the new center is
            // applied to both services.
            DataCenter = "sandbox";
            InitDataCenter();
        }

        public void InitializeServicePathProduction()
        {
            DataCenter = "production";
            InitDataCenter();
        }

        public void InitializeServicePathStagging()
        {
            DataCenter = "staging";
            InitDataCenter();
        }
        #endregion

        #region Fabric
        public Software Software
        {
            get { return _software; }
            set
            {
                _software = value;
                NotifyOfPropertyChange(() => Software);
            }
        }

        // get true si debug==true et affiche les param de conexion
        public bool IsDebugMode
        {
            get
            {
                // Connection parameters show only on the email panel; OnDialogStateChanged
                // re-notifies this flag because it depends on the state.
                return _settingsService.Debug && _dialogState == 1;
            }
        }

        // parametre l'url apres le button
        public string DataCenter
        {
            get { return _dataCenter; }
            set
            {
                _dataCenter = value;
                NotifyOfPropertyChange(() => DataCenter);
            }
        }

        /// <summary>
        /// Etat du dialog 
        /// </summary>
        public int DialogState
        {
            get { return _dialogState; }
            set
            {
                // Assigning the current value does nothing, so re-entering the same panel never
                // reruns InitPanel3 or InitPanel9.
                OnDialogStateChanged(value);
            }
        }

        private async void OnDialogStateChanged(int value)
        {
            if (_dialogState != value)
            {
                _dialogState = value;
                OnPropertyChanged("DialogState");
                OnPropertyChanged("IsPanel1Visible");
                OnPropertyChanged("IsPanel2Visible");
                OnPropertyChanged("IsPanel3Visible");
                OnPropertyChanged("IsPanel9Visible");

                OnPropertyChanged("IsDebugMode");
                // The panel hooks run synchronously inside the assignment, so code that set
                // DialogState resumes only after InitPanel3 returns or InitPanel9 reaches its
                // first await.
                if (_dialogState == 3)
                {
                    InitPanel3();
                }
                if (_dialogState == 9)
                {
                    InitPanel9();
                }
            }
        }

        // panel 1 Mail 
        public bool IsPanel1Visible
        {
            get
            {
                return DialogState == 1;
            }
        }

        // panel 2 mot de passe
        public bool IsPanel2Visible
        {
            get { return DialogState == 2; }
        }

        // panel 3 SSO
        public bool IsPanel3Visible
        {
            get { return DialogState == 3; }
        }

        // panel 9 fin
        public bool IsPanel9Visible
        {
            get { return DialogState == 9; }
        }

        #region panel9
        // gif erreur 
        public int DialogState9Error
        {
            get { return _dialogState9Error; }
            set
            {
                // Unlike DialogState, this setter notifies even when the value is unchanged, and
                // it also refreshes the three result texts.
                ThenDialogState9ErrorChange(value);
            }
        }

        private void ThenDialogState9ErrorChange(int value)
        {
            _dialogState9Error = value;
            OnPropertyChanged("DialogState9Error");
            OnPropertyChanged("ErrorButtonText");
            OnPropertyChanged("ErrorTitle");
            OnPropertyChanged("ErrorMessage");
        }

        /// <summary>
        /// Plain properties without notification; they reach the view when
        /// ThenDialogState9ErrorChange runs after InitPanel9 has filled them.
        /// </summary>
        public string ErrorButtonText { get; set; }
        public string ErrorTitle { get; set; }
        public string ErrorMessage { get; set; }
        #endregion
        #endregion

        #region Panel1
        // email - panel 1
        public string Email
        {
            get { return _email; }
            set
            {
                OnEmailChanged(value);
            }
        }

        // validation du bouton "nextPanel"
        public bool IsEmailValid
        {
            get { return CheckEmailValid(); }
        }
        #endregion

        private void OnEmailChanged(string value)
        {
            if (_email != value)
            {
                _email = value;
                OnPropertyChanged("Email");
                OnPropertyChanged("IsEmailValid");
            }
        }
        private bool CheckEmailValid()
        {
            try
            {
                // The empty check comes first because MailAddress rejects an empty string with a
                // different exception than FormatException.
                if (string.IsNullOrEmpty(Email))
                {
                    return false;
                }
                // Constructing MailAddress is the whole check: text with no at sign throws
                // FormatException and yields false, while a well-formed address yields true.
                MailAddress m = new MailAddress(Email);
                return true;
            }
            catch (FormatException)
            {
                return false;
            }
        }

        #region Panel2
        // Password - panel 2
        public string Password
        {
            get { return _password; }
            set
            {
                OnPasswordChanged(value);
            }
        }

        private void OnPasswordChanged(string value)
        {
            if (_password != value)
            {
                _password = value;
                OnPropertyChanged("Password");
                OnPropertyChanged("IsPasswordValid");
            }
        }

        // validation du bouton "nextPanel"
        public bool IsPasswordValid
        {
            get { return CheckPasswordValid(); }
        }
        private bool CheckPasswordValid()
        {
            // Any non-empty password enables the button; no other rule applies.
            return !string.IsNullOrEmpty(Password);
        }

        // error - panel 2
        public string ErrorPasswordConnexion
        {
            get { return _errorPasswordConnexion; }
            set
            {
                ThenChangeError(value);
            }
        }

        private void ThenChangeError(string value)
        {
            _errorPasswordConnexion = value;
            OnPropertyChanged("ErrorPasswordConnexion");
            OnPropertyChanged("HasErrors");
        }

        // has error - panel 2
        public bool HasErrors
        {
            // True as soon as any message is stored, even an empty one.
            get { return ErrorPasswordConnexion != null; }
        }
        #endregion

        #region Login SSOPanel
        /// <summary>
        /// Ecran login suite a sso
        /// </summary>
        public void LoginSSOGoogle()
        {
            // Setting the state to 3 starts InitPanel3 at once, so SSOName must be assigned first.
            SSOName = "google";
            DialogState = 3;
        }

        public void LoginSSOApple()
        {
            SSOName = "apple";
            DialogState = 3;
        }

        public void LoginSSOMSoft()
        {
            SSOName = "microsoft";
            DialogState = 3;
        }
        #endregion

        /// <summary>
        /// Modification de son mot de passe
        /// </summary>
        public void CLickPasswordLose()          // sur Panel 2
        {
            _fc1Logger.Information(FC1LoggerForWhat.SendToServer, "Click password lose");

            // Opens the web login page in the default browser, which needs UseShellExecute to
            // launch a URL, then closes the dialog with a false result.
            Process.Start(new ProcessStartInfo(_pluginContextService.GetWebLoginUrl()) { UseShellExecute = true});
            DialogResult = false;
        }

        #region SSOPanel
        private async void InitPanel3()
        {
            _fc1Logger.Information(FC1LoggerForWhat.SendToServer, "Try sso login with " + SSOName);

            try
            {
                // When LoginWithSSo returns normally, the produced user's email is shown and
                // NextPanel, now seeing state 3, moves to panel 9 with code 0 or 4 depending on
                // FcUserId.
                _loginService.LoginWithSSo(SSOName);
                Email = _loginService.CurrentUser.Email;
                NextPanel();
            }
            catch (ObjectDisposedException)
            {
                // l'utilisateur a fermé la navigation
            }
            catch (Exception e)
            {
                _fc1Logger.Information(FC1LoggerForWhat.SendToServer, "Login with sso rejected");
                ExceptionManager.HandleException(e);
                // Any other failure returns to the email panel, whereas the
                // ObjectDisposedException case leaves the dialog on panel 3.
                DialogState = 1;
            }
        }
        #endregion

        #region Next
        public void PreviousPanel()     // sur Panel 3, panel11
        {
            _fc1Logger.Information(FC1LoggerForWhat.SendToServer, "Login - previous panel");
            DialogState = 1;
        }

        public void NextPanel()        // click sur la fleche qui envoie le mail puis le mdp
        {
            _fc1Logger.Information(FC1LoggerForWhat.SendToServer, $"login - next panel (current={DialogState}");

            // login
            if (DialogState == 1)
            {
                // An empty provider answer, or an empty connection from GetSSOClient, sends the
                // account to the password panel; returning right after switching to 2 keeps the
                // password branch below from running before a password is typed.
                string sso = _loginService.VerifySSOClient(_email);
                if (string.IsNullOrEmpty(sso))
                {
                    DialogState = 2; // password screen
                    return;
                }

                string connection = _loginService.GetSSOClient(_email);
                if (string.IsNullOrEmpty(connection))
                {
                    DialogState = 2;
                    return;
                }
                // With a user id, state 9 is entered here and none of the later checks match;
                // without one, the dialog stays on panel 1.
                _loginService.LoginWithSSoClient(_email, sso, connection);
                if (!string.IsNullOrEmpty(_loginService.CurrentUser.FcUserId))
                {
                    DialogState9Error = 0;
                    DialogState = 9;
                }
            }

            // password
            if (DialogState == 2)
            {
                _loginService.SetUserConnectionMode("");
                try
                {
                    // When the request fails with a 401 or 403 message (a refused password), the
                    // dialog stays on the password panel with an error. Other failures show the
                    // result screen.
                    _loginService.Login(_email, _password);
                    DialogState9Error = 0;
                    DialogState = 9;
                    return;
                }
                catch (HttpRequestException e)
                {
                    if (e.Message == "401" || e.Message == "403")
                    {
                        // Code 1 is stored while the state stays 2, so the localized text in
                        // ErrorPasswordConnexion turns HasErrors true on the password panel.
                        DialogState9Error = 1;
                        _fc1Logger.Error(FC1LoggerForWhat.SendToServer, e, "login - wrong password");
                        ErrorPasswordConnexion = _multiLanguagesService.GetString(@"authentication.sign_in_password.wrong_password");
                    }
                    else
                    {
                        _fc1Logger.Error(FC1LoggerForWhat.SendToServer, e, "login - error");
                        // For example, a 500 response: code 5 is set before the state so
                        // InitPanel9 picks the sign-in error texts, and the message is also kept
                        // in ErrorPasswordConnexion.
                        DialogState9Error = 5;
                        ErrorPasswordConnexion = e.Message;
                        DialogState = 9;
                    }
                    return;
                }
                catch (Exception e)
                {
                    // Non-HTTP failures take the same route as HTTP failures other than 401 and
                    // 403.
                    _fc1Logger.Error(FC1LoggerForWhat.SendToServer, e, "login - error");
                    DialogState9Error = 5;
                    ErrorPasswordConnexion = e.Message;
                    DialogState = 9;
                    return;
                }
            }

            // after SSO
            if (DialogState == 3)
            {
                if (string.IsNullOrEmpty(_loginService.CurrentUser.FcUserId))
                {
                    _fc1Logger.Information(FC1LoggerForWhat.SendToServer, "login - error - no fcuserid");
                    // The error code is set before the state, so InitPanel9 shows the
                    // no-authorization texts.
                    DialogState9Error = 4;
                    DialogState = 9;
                    return;
                }
                else
                {
                    DialogState9Error = 0;
                    DialogState = 9;
                    return;
                }
            }
        }

        // sur Panel9 - affichage erreur de login
        private async void InitPanel9()
        {
            _fc1Logger.Information(FC1LoggerForWhat.SendToServer, $"login - result {DialogState}/{DialogState9Error}");

            // Only a success code triggers the profile fetch; after the await the code drops to 2
            // if the API reports the user inactive, or to 3 if the fetch throws.
            if (DialogState9Error == 0)
            {
                _fc1Logger.Information(FC1LoggerForWhat.SendToServer, "login - ok - get user info");
                try
                {
                    await _loginService.GetUserInfo();
                    if (!_loginService.CurrentUser.IsActive)          // sur l'API
                    {
                        DialogState9Error = 2;
                    }
                }
                catch
                {
                    _fc1Logger.Information(FC1LoggerForWhat.SendToServer, "login - probleme - user is not active");
                    // The local user is marked inactive so later readers of CurrentUser see the
                    // failed check.
                    _loginService.CurrentUser.IsActive = false;      // sur le serveur
                    DialogState9Error = 3;
                }
            }
            // Code 1 shows the deactivated-account texts. Codes 3 and 4 share the no-authorization
            // texts, and any other code (5 for a failed sign-in request) the sign-in error texts.
            switch (DialogState9Error)
            {
                case 0:
                    ErrorButtonText = _multiLanguagesService.GetString("authentication.success.button");
                    ErrorTitle = _multiLanguagesService.GetString("authentication.success.title");
                    ErrorMessage = _multiLanguagesService.GetString("authentication.success.description");
                    break;
                case 1:
                    ErrorButtonText = _multiLanguagesService.GetString("authentication.deactivated_account.button");
                    ErrorTitle = _multiLanguagesService.GetString("authentication.deactivated_account.title");
                    ErrorMessage = _multiLanguagesService.GetString("authentication.deactivated_account.description");
                    break;
                case 2:
                    ErrorButtonText = _multiLanguagesService.GetString("authentication.deactivated_account.button");
                    ErrorTitle = _multiLanguagesService.GetString("authentication.blocked_account.title");
                    ErrorMessage = _multiLanguagesService.GetString("authentication.blocked_account.description");
                    break;
                case 3:
                    ErrorButtonText = _multiLanguagesService.GetString("authentication.no_authorization.button");
                    ErrorTitle = _multiLanguagesService.GetString("authentication.no_authorization.title");
                    ErrorMessage = _multiLanguagesService.GetString("authentication.no_authorization.description");
                    break;
                case 4:
                    ErrorButtonText = _multiLanguagesService.GetString("authentication.no_authorization.button");
                    ErrorTitle = _multiLanguagesService.GetString("authentication.no_authorization.title");
                    ErrorMessage = _multiLanguagesService.GetString("authentication.no_authorization.description");
                    break;
                default:
                    ErrorButtonText = _multiLanguagesService.GetString("authentication.error_account.button");
                    ErrorTitle = _multiLanguagesService.GetString("authentication.error_account.title");
                    ErrorMessage = _multiLanguagesService.GetString("authentication.error_account.message");
                    break;
            }
            // Called last so the view receives the texts just assigned, which raise no
            // notification of their own.
            ThenDialogState9ErrorChange(DialogState9Error);
        }

        /// <summary>
        /// le button Next de fin
        /// </summary>
        public void AfterError()
        {
            // Code 0 closes with success, code 1 signs out but still closes with true, and every
            // other code signs out and restarts at the email panel.
            switch (DialogState9Error)
            {
                case 0:
                    DialogResult = true;
                    return;
                case 1:
                    Logout();
                    DialogResult = true;
                    return;
                default:
                    Logout();
                    DialogState = 1;
                    return;
            }
        }

        private void Logout()
        {
            _loginService.Logout();
        }
        #endregion

        #region Final Close
        /// <summary>
        /// Stock la base de donnée locale avec les infos du login
        /// </summary>
        public void Closing()
        {
            // Only panel 9 with code 0 counts as a completed sign-in to save; every other state or
            // code calls InitCurrentUser instead.
            if (DialogState != 9 || DialogState9Error != 0)
            {
                _loginService.InitCurrentUser();
            }
            else
            {
                _loginService.Save();
            }
        }
        #endregion

        #region Web utils
        public string GetTempPath()
        {
            // Hands the view the browser temp folder held by the plugin context.
            return _pluginContextService.GetBrowserTempPath();
        }
        #endregion
    }
}
