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

        void SetAllowInfoToBeSent(bool allowInfoToBeSent);

        void SetSoftware(Software software);

        void SetVersion(Version version);

        void SetDebug(bool isDebug = false);

        void Save();
    }
}
