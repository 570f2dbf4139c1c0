/*
 * Settings store whose consent flag and backend URL are user-scoped values kept by
 * ApplicationSettingsBase; software, version and debug live only in memory.
 */
using System;
using System.Configuration;
using ZENVERO.BusinessLogic.Utils.Models.Belnovik;
using ZENVERO.BusinessLogic.Utils.Services.Belnovik.Interfaces;
using BELNOVIK.Switch.Airbrake.Services.Interfaces;

namespace ZENVERO.BusinessLogic.Utils.Services.Belnovik
{
    /// <summary>
    /// Property setters are private, so callers change values through the Set methods.
    /// </summary>
    public class SettingsService : ApplicationSettingsBase, ISettingsService
    {
        private readonly IAirbrakeService _airbrakeService;

        public SettingsService(IAirbrakeService airbrakeService)
        {
            _airbrakeService = airbrakeService;
        }

        /// <summary>
        /// Reads and writes go through the settings indexer under the property name. The default is
        /// false until a value is set.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("False")]
        public bool AllowInfoToBeSent
        {
            get { return (bool) this[nameof(AllowInfoToBeSent)]; }
            private set { this[nameof(AllowInfoToBeSent)] = value; }
        }

        /// <summary>
        /// Software, Version and Debug are plain properties and stay unset until their Set methods
        /// are called.
        /// </summary>
        public Software Software { get; private set; }

        public Version Version { get; private set; }

        public bool Debug { get; private set; }

        /// <summary>
        /// Empty by default. An empty string is what SoftwareVersionService hands to ReplaceHost
        /// until SetBackendUrl is called.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("")]
        public string BackendUrl
        {
            get { return (string) this[nameof(BackendUrl)]; }
            private set { this[nameof(BackendUrl)] = value; }
        }

        /// <summary>
        /// Stores the flag and then passes the stored value on to the error-reporting service, so
        /// both agree after the call.
        /// </summary>
        public void SetAllowInfoToBeSent(bool allowInfoToBeSent)
        {
            AllowInfoToBeSent = allowInfoToBeSent;
            _airbrakeService.SetActive(AllowInfoToBeSent);
        }

        public void SetSoftware(Software software)
        {
            Software = software;
        }

        public void SetVersion(Version version)
        {
            Version = version;
        }

        public void SetDebug(bool isDebug = false)
        {
            this.Debug = isDebug;
        }

        public void SetBackendUrl(string backendUrl)
        {
            BackendUrl = backendUrl;
        }
    }
}
