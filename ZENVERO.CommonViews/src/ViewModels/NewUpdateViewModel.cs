/*
 * Backs a dialog that announces a new version. Description fills the localized
 * "global.update.description" text with Version, and Update closes the dialog with a true result.
 * OpenWebRelease opens the localized release address, with the call wrapped between logger Begin
 * and End.
 */
using System.Diagnostics;
using Caliburn.Micro;
using ZENVERO.Utils.ViewModels;
using ZENVERO.Languages.Services.Interfaces;
using ZENVERO.BusinessLogic.Services.Interfaces;

namespace ZENVERO.CommonViews.ViewModels
{
    public class NewUpdateViewModel : ViewModelBase
    {
        #region private readonly variables

        private readonly IMultiLanguagesService _multiLanguagesService;
        private readonly IFC1Logger _fc1Logger;
        private readonly ILoginService _loginService;

        #endregion

        #region public methods

        /// <summary>
        /// Built again on every read, with Version as the format argument; neither property raises
        /// change notification, so Version should be set before the view reads this.
        /// </summary>
        public string Description => string.Format(_multiLanguagesService.GetString("global.update.description"), Version);

        public string Version { get; set; }

        #endregion

        #region constructor

        public NewUpdateViewModel(IWindowManager windowManager, IMultiLanguagesService multiLanguagesService, IFC1Logger fC1Logger, ILoginService loginService) : base(windowManager)
        {
            _multiLanguagesService = multiLanguagesService;
            _fc1Logger = fC1Logger;
            _loginService = loginService;
        }

        #endregion

        #region commands

        /// <summary>
        /// Update
        /// </summary>
        public void Update()
        {
            DialogResult = true;
        }

        /// <summary>
        /// Open the web release
        /// </summary>
        public void OpenWebRelease()
        {
            // Reads FcUserId from the current user, so a user must be logged in when this runs.
            _fc1Logger.Begin(nameof(NewUpdateViewModel)+"/"+nameof(OpenWebRelease), "", "", _loginService.CurrentUser.FcUserId);
            // UseShellExecute lets the address be handed to the system's default handler instead
            // of being started as a program.
            Process.Start(new ProcessStartInfo(_multiLanguagesService.GetString("global.update.release.url")) { UseShellExecute = true });
            _fc1Logger.End();
        }

        #endregion
    }
}
