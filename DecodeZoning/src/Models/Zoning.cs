/*
 * Holds a zoning: a master layer and secondary layers, each with blueprint files, plus zones and a
 * sector that record the long ids of drawing entities. The FileInfo members are skipped by JSON,
 * so their full paths are copied into string properties before export. Before serializing, call
 * Zoning.BeforeExport, which fills DrawingFilePath and then runs BeforeExport on every blueprint
 * of the master layer and of each secondary layer. After deserializing, call Blueprint.AfterImport
 * to rebuild each blueprint's FileInfo objects from the saved strings.
 */
using Newtonsoft.Json;

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace DecodeZoning.Models
{
    [Serializable]
    public class Zoning
    {

        public string Id { get; set; }
        public List<SecondaryLayer> SecondaryLayers { get; set; } = new List<SecondaryLayer>();
        public MasterLayer MasterLayer { get; set; }
        public List<DecodeZoning.Models.Zone> Zones { get; set; } = new List<DecodeZoning.Models.Zone>();
        public DecodeZoning.Models.Sector Sector { get; set; }

        public List<DecodeZoning.Models.Zone> DeletedZones { get; set; } = new List<Zone>();

        public Guid? IdList { get; set; }

        /// <summary>
        /// PublishDone is true as soon as DrawingFile is set. It does not check that the file
        /// exists.
        /// </summary>
        public bool PublishDone
        {
            get
            {
                return CheckIfExported();
            }
        }

        public string FolderArbo { get; set; }

        public bool HasValidMeasure { get; set; }

        /// <summary>
        /// DrawingFile is not written to JSON, so DrawingFilePath carries its location.
        /// </summary>
        [JsonIgnore]
        public FileInfo DrawingFile { get; set; }

        public string DrawingFilePath { get; set; }

        private bool CheckIfExported()
        {
            if (DrawingFile == null) return false;
            return true;
        }

        /// <summary>
        /// DrawingFile must be set, or reading FullName throws a NullReferenceException. A null
        /// MasterLayer is skipped, but every secondary layer is walked, and each blueprint must
        /// have both file objects set.
        /// </summary>
        public void BeforeExport()
        {
            DrawingFilePath = DrawingFile.FullName;
            if (MasterLayer != null)
                foreach (var blueprint in MasterLayer.blueprints)
                {
                    blueprint.BeforeExport();
                }
            foreach (var secondaryLayer in this.SecondaryLayers)
            {
                foreach (var blueprint in secondaryLayer.blueprints)
                {
                    blueprint.BeforeExport();
                }
            }
        }
    }

    [Serializable]
    public class MasterLayer : Layer
    {
        public MasterLayer() : base() { }
    }

    [Serializable]
    public class SecondaryLayer : Layer
    {
        public SecondaryLayer() : base() { }
    }

    [Serializable]
    public class Layer
    {
        public string Id { get; set; } = Guid.NewGuid().ToString();
        public string Name { get; set; }

        public bool IsSelected { get; set; }

        public bool SavIsSelected { get; set; }

        public bool ToBePublished { get; set; }

        /// <summary>
        /// blueprints is a public field that starts empty, so the loops in Zoning.BeforeExport can
        /// iterate it without a null check.
        /// </summary>
        public List<Blueprint> blueprints = new List<Blueprint>();

        public Dictionary<Guid, Guid> ZoneIdPlanId { get; set; } = new Dictionary<Guid, Guid>();

        /// <summary>
        /// Null or empty names come back unchanged. Otherwise brackets, parentheses, dots and both
        /// slashes become underscores, the text is uppercased and trimmed, and then all but the
        /// first character are lowercased. For example, "plan (a).v2" becomes "plan _a__v2", then
        /// "PLAN _A__V2", then "Plan _a__v2". A one-character result stays uppercase, so "a" gives
        /// "A".
        /// </summary>
        public string GetExportedName()
        {
            if (string.IsNullOrEmpty(Name))
                return Name;

            string res = @Name.Replace('(', '_')
            .Replace(')', '_')
            .Replace('[', '_')
            .Replace(']', '_')
            .Replace('.', '_')
            .Replace('/', '_')
            .Replace(@"\", "_")
            .ToUpper()
            .Trim();
            if (res.Length > 1)
                res = res.First().ToString() + res.Substring(1).ToLower();
            return res;

        }

    }

    [Serializable]
    public class Sector
    {
        public long LayoutId { get; set; }
        public long ViewportId { get; set; }
        public long HatchLayerId { get; set; }
        public long PolylineId { get; set; }
        public long HatchId { get; set; }
    }

    [Serializable]
    public class Zone : Localisation
    {
        public long PolylineId { get; set; }
        public long TextId { get; set; }
        /// <summary>
        /// IslandsId has no initializer, so it stays null until something assigns it.
        /// </summary>
        public List<long> IslandsId { get; set; }
        public long WorkHatchLayerId { get; set; }
        public long OutlineHatchId { get; set; }
        public long WorkHatchId { get; set; }
        public long OutlinePolylineId { get; set; }
        public long LayoutId { get; set; }
        public long ViewportLayoutId { get; set; }
        public long OutlineHatchLayerId { get; set; }
        public string PreviewFilePath { get; set; }

        public Guid? FolderId { get; set; }

        /// <summary>
        /// Only Name, Id, ParentId, PreviewFilePath and TextId are copied, so the clone keeps the
        /// same Id as the original. Every other entity id is 0, IslandsId is null, and the
        /// observation and form lists start fresh and empty.
        /// </summary>
        public Zone Clone()
        {
            Zone zone = new Zone();
            zone.Name = this.Name;
            zone.Id = this.Id;
            zone.ParentId = this.ParentId;
            zone.PreviewFilePath = this.PreviewFilePath;
            zone.TextId = this.TextId;
            return zone;
        }

    }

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
        /// Both FileInfo and OriginalFileInfo must be set, or reading FullName throws.
        /// </summary>
        public void BeforeExport()
        {
            FileInfoPath = FileInfo.FullName;
            OriginalFileInfoPath = OriginalFileInfo.FullName;
        }

        /// <summary>
        /// Both path strings must be present, because new FileInfo(null) throws
        /// ArgumentNullException. The files are not checked for existence here.
        /// </summary>
        public void AfterImport()
        {
            FileInfo = new FileInfo(FileInfoPath);
            OriginalFileInfo = new FileInfo(OriginalFileInfoPath);
        }

    }
}
