/*
 * Pairs a file with its original file and lets both survive JSON round-trips: Json.NET skips the
 * FileInfo properties, so BeforeExport copies their full paths into the string properties and
 * AfterImport rebuilds FileInfo objects from those strings.
 */
using Newtonsoft.Json;
using System;
using System.IO;

namespace ZENVERO.Models.Models
{
    [Serializable]
    public class Blueprint
    {
        public string Id { get; set; } = Guid.NewGuid().ToString();
        [JsonIgnore]
        public FileInfo FileInfo { get; set; }
        public string FileInfoPath { get; set; }
        [JsonIgnore]
        public FileInfo OriginalFileInfo { get; set; }
        public string OriginalFileInfoPath { get; set; }

        /// <summary>
        /// Both FileInfo and OriginalFileInfo must be set first; a null one throws
        /// NullReferenceException here.
        /// </summary>
        public void BeforeExport()
        {
            this.FileInfoPath = this.FileInfo.FullName;
            this.OriginalFileInfoPath = this.OriginalFileInfo.FullName;
        }

        public void AfterImport()
        {
            this.FileInfo = new FileInfo(this.FileInfoPath);
            this.OriginalFileInfo = new FileInfo(this.OriginalFileInfoPath);
        }
    }
}
