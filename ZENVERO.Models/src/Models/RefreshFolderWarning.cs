/*
 * Zone warning from a folder refresh: its reason, old and new names, and an optional new folder
 * ID.
 */
using System;
using ZENVERO.Models.Models.Enums;

namespace ZENVERO.Models.Models
{
    public class RefreshFolderWarning
    {
        public Guid ZoneId { get; set; }
        public RefreshFolderWarningReason Reason { get; set; }
        public string OldName { get; set; }
        public string NewName { get; set; }

        /// <summary>
        /// Null when no new folder applies.
        /// </summary>
        public Guid? NewFolderId{ get; set; }
    }
}
