using System;

namespace ZENVERO.BusinessLogic.Utils.Models
{
    /// <summary>
    /// What a command needs or skips, combined with | and read by CommandsManager.Run with HasFlag.
    /// </summary>
    [Flags]
    public enum CommandContext
    {
        None = 0,
        NoMeasure = 1 << 0,
        NeedLogin = 1 << 1,
        NeedMeasure = 1 << 2,
        NeedZoningFile = 1 << 3,
        NeedSave = 1 << 4,
        NoUpdateUI = 1 << 5,
        Regen = 1 << 6,
        NoDocLock = 1 << 7,
        Quiet = 1 << 8,
        Drawing = 1 << 9,
        IsInProject = 1 << 10,
        CurrentFolderCanEdit = 1 << 11,
        ProjectCanEdit = 1 << 12,
        ZoningHandleSelectedFolder = 1 << 13,
        OpenDocument = 1 << 14,
        PaletteBrowserInstance = 1 << 15,
        PaletteViewerInstance = 1 << 16,
        LightActivateSeed = 1 << 17
    }
}
