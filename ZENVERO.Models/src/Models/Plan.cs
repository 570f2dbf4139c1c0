/*
 * Plan location holding a file, sub-plans used as layers, revision data, conversion media and a
 * source marker.
 */
using System;
using System.Collections.Generic;
using System.IO;
using ZENVERO.Models.Models.Enums;

namespace ZENVERO.Models.Models
{
    [Serializable]
    public class Plan : Localisation
    {
        public Plan PlanParent { get; set; }

        /// <summary>
        /// FileInfo is not excluded from JSON here, unlike in Blueprint and Zoning.
        /// </summary>
        public FileInfo FileInfo { get; set; }

        /// <summary>
        /// Sub-plans are stored as the plan's layers; not initialized, so null until assigned.
        /// </summary>
        public List<Plan> Layers { get; set; }

        public string QrCode { get; set; }

        public string PlanType { get; set; }

        public string ParentPlanId { get; set; }
        public string ParentRevisionId { get; set; }
        public string Revision { get; set; }
        public Boolean ActiveRevision { get; set; }

        public Guid? BimFileId { get; set; }

        public MediaResource ConversionMediaResource { get; set; }
        public MediaResource ConvertedMediaResource { get; set; }
        public string ConversionState { get; set; }

        // source infos

        public String Source { get; set; }

        /// <summary>
        /// Exact, case-sensitive match, unlike Folder, which looks for a substring: "Ged" gives
        /// true, but "Ged,Local" gives false.
        /// </summary>
        public override Boolean IsFromGed
        {
            get { return Source == "Ged"; }
        }
    }
}
