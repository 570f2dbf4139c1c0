/*
 * Zoning of a drawing: a master layer, secondary layers and live or deleted zones. DrawingFile is
 * skipped by Json.NET, so BeforeExport must run before serializing to copy its path and the paths
 * of every blueprint, and AfterImport must run after deserializing to rebuild the FileInfo
 * objects. PublishDone checks the file system each time it is read.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace ZENVERO.Models.Models
{
    [Serializable]
    public class Zoning
    {
        [JsonIgnore]
        public FileInfo DrawingFile { get; set; }
        public string DrawingFilePath { get; set; }
        public bool HasValidMeasure { get; set; }
        public string Id { get; set; }
        public MasterLayer MasterLayer { get; set; }
        public Sector Sector { get; set; }
        public List<SecondaryLayer> SecondaryLayers { get; set; } = new List<SecondaryLayer>();
        public List<Zone> Zones { get; set; } = new List<Zone>();
        public List<Zone> DeletedZones { get; set; } = new List<Zone>();
        /// <summary>
        /// Nullable Guid, kept apart from the string Id.
        /// </summary>
        public Guid? IdList { get; set; }

        /// <summary>
        /// Not cached; each read checks the disk again.
        /// </summary>
        public bool PublishDone
        {
            get
            {
                return CheckIfExported();
            }
            
        }
        
        /// <summary>
        /// True only when the drawing exists and a zoning.zip sits in its folder; for example
        /// "dir/plan.dwg" needs "dir/zoning.zip" as well. A null DrawingFile gives false.
        /// </summary>
        private bool CheckIfExported()
        {
            if (DrawingFile == null)
                return false;
            if (!File.Exists(DrawingFile.FullName))
                return false;
            return File.Exists(Path.Combine(DrawingFile.DirectoryName, "zoning.zip"));
        }

        public string FolderArbo { get; set; }
        
        /// <summary>
        /// DrawingFile must be set, or this throws. A null MasterLayer is skipped, but
        /// SecondaryLayers must not be null.
        /// </summary>
        public void BeforeExport()
        {
            this.DrawingFilePath = this.DrawingFile.FullName;
            if (MasterLayer != null)
                foreach (var blueprint in this.MasterLayer.blueprints)
                {
                    blueprint.BeforeExport();
                }
            foreach (var layer in this.SecondaryLayers)
            {
                foreach (var blueprint in layer.blueprints)
                {
                    blueprint.BeforeExport();
                }
            }
        }

        /// <summary>
        /// A null DrawingFilePath makes the FileInfo constructor throw ArgumentNullException, so
        /// only call this on data that BeforeExport wrote.
        /// </summary>
        public void AfterImport()
        {
            this.DrawingFile = new FileInfo(this.DrawingFilePath);
            if (MasterLayer != null)
                foreach (var blueprint in this.MasterLayer.blueprints)
                {
                    blueprint.AfterImport();
                }
            foreach (var layer in this.SecondaryLayers)
            {
                foreach (var blueprint in layer.blueprints)
                {
                    blueprint.AfterImport();
                }
            }
        }
}
    
}
