using System;
using ZENVERO.BusinessLogic.Utils.Models.Belnovik;

namespace ZENVERO.BusinessLogic.Utils.Services.Belnovik.Interfaces
{
    public interface ISettingsService
    {
        bool AllowInfoToBeSent { get; }

        Software Software { get; }

        Version Version { get; }

        bool Debug { get; }

        /// <summary>
        /// When set, every back-end host takes this URL's scheme, host and port; null or empty keeps
        /// the hosts named in the code.
        /// </summary>
        string BackendUrl { get; }

        void SetAllowInfoToBeSent(bool allowInfoToBeSent);

        void SetSoftware(Software software);

        void SetVersion(Version version);

        void SetDebug(bool isDebug = false);

        void SetBackendUrl(string backendUrl);

        void Save();
    }
}
