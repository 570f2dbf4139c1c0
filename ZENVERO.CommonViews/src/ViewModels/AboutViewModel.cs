using System.Diagnostics;
using Caliburn.Micro;
using ZENVERO.BusinessLogic.Services.Interfaces;
using ZENVERO.BusinessLogic.Utils.Models.Belnovik;
using ZENVERO.BusinessLogic.Utils.Services.Belnovik.Interfaces;
using ZENVERO.Languages.Services.Interfaces;
using ZENVERO.Utils.ViewModels;

namespace ZENVERO.CommonViews.ViewModels
{
    /// <summary>
    /// Backs the about box, which shows the software, the version and the consent to send usage
    /// information.
    /// </summary>
    public class AboutViewModel : ViewModelBase
    {
        #region Private readonly variables

        private readonly IMultiLanguagesService _multiLanguagesService;
        private readonly ISettingsService _settingsService;
        private readonly IFC1Logger _fc1Logger;

        #endregion

        #region Private attributes

        private bool _allowInfoToBeSent;
        private Software _software;
        private string _version;

        #endregion

        #region Constructor

        /// <summary>
        /// Constructive method
        /// </summary>
        /// <param name="windowManager">The window manager</param>
        /// <param name="multiLanguagesService">The multi languages service</param>
        /// <param name="settingsService">The settings service</param>
        /// <param name="fC1Logger">The logger service</param>
        public AboutViewModel(IWindowManager windowManager, IMultiLanguagesService multiLanguagesService, ISettingsService settingsService, IFC1Logger fC1Logger) : base(windowManager)
        {
            _multiLanguagesService = multiLanguagesService;
            _settingsService = settingsService;
            _fc1Logger = fC1Logger;
        }

        #endregion

        #region Internal methods

        /// <summary>
        /// Initialize the window view
        /// </summary>
        public void Initialize()
        {
            AllowInfoToBeSent = _settingsService.AllowInfoToBeSent;
            Software = _settingsService.Software;
            Version = _settingsService.Version.ToString(3);
        }

        #endregion

        #region Public methods

        /// <summary>
        /// AllowInfoToBeSent
        /// </summary>
        public bool AllowInfoToBeSent
        {
            get => _allowInfoToBeSent;
            // Every set raises PropertyChanged, even when the value is unchanged.
            set => OnAllowInfoToBeSentChanged(value);
        }

        /// <summary>
        /// The software
        /// </summary>
        public Software Software
        {
            get => _software;
            set => OnSoftwareChanged(value);
        }

        /// <summary>
        /// The version
        /// </summary>
        public string Version
        {
            get => _version;
            set => OnVersionChanged(value);
        }

        /// <summary>
        /// Apply checkbox choice
        /// </summary>
        public void Apply()
        {
            _settingsService.SetAllowInfoToBeSent(AllowInfoToBeSent);
            _settingsService.Save();
            DialogResult = true;
        }

        #endregion

        #region Observed properties

        /// <summary>
        /// Observed property of the AllowInfoToBeSent
        /// </summary>
        /// <param name="allowInfoToBeSent">The new value of the AllowInfoToBeSent property</param>
        private void OnAllowInfoToBeSentChanged(bool allowInfoToBeSent)
        {
            _allowInfoToBeSent = allowInfoToBeSent;
            OnPropertyChanged((nameof(AllowInfoToBeSent)));
        }

        /// <summary>
        /// Observed property of the software
        /// </summary>
        /// <param name="software">The new value of the software property</param>
        private void OnSoftwareChanged(Software software)
        {
            _software = software;
            OnPropertyChanged(nameof(Software));
        }

        /// <summary>
        /// Observed property of the version
        /// </summary>
        /// <param name="version">The new value of the version property</param>
        private void OnVersionChanged(string version)
        {
            _version = version;
            OnPropertyChanged(nameof(Version));
        }

        #endregion

        #region Commands

        /// <summary>
        /// Open the belnovik url
        /// </summary>
        public void OpenBelnovik()
        {
            _fc1Logger.Begin(nameof(AboutViewModel)+"/"+nameof(OpenBelnovik), "", "", "");
            // UseShellExecute is needed on .NET 8 to open a URL in the default browser; without it
            // Process.Start tries to run the string as a file.
            Process.Start(new ProcessStartInfo(_multiLanguagesService.GetString("BelnovikUrl")) { UseShellExecute = true });
            _fc1Logger.End();
        }

        #endregion
    }
}
