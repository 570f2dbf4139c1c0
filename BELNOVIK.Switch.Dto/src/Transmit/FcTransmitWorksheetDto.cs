/*
 * Worksheet file extending the shared file fields with location labels, rank, text size, its zones
 * and the placement of each blueprint on it.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace BELNOVIK.Switch.Dto.Transmit
{
    public class FcTransmitWorksheetDto : FcTransmitFileDto
    {
        #region Properties

        [JsonProperty("Building")]
        public string Building { get; set; }

        /// <summary>
        /// Uses the same WellaliaId casing as the disciplines, while zones spell their key
        /// WellaLiaId.
        /// </summary>
        [JsonProperty("WellaliaId")]
        public Guid? WellaliaId { get; set; }

        [JsonProperty("HasEntities")]
        public bool HasEntities { get; set; }

        [JsonProperty("Level")]
        public string Level { get; set; }

        /// <summary>
        /// The key is upper-case MD5, while blueprints use CleanMd5 and OriginalMd5.
        /// </summary>
        [JsonProperty("MD5")]
        public string Md5 { get; set; }

        [JsonProperty("Rank")]
        public int Rank { get; set; }

        [JsonProperty("Stairwell")]
        public string Stairwell { get; set; }

        [JsonProperty("TextSize")]
        public double TextSize { get; set; }

        [JsonProperty("Zones")]
        public List<FcTransmitZoneDto> Zones { get; set; }

        [JsonProperty("BlueprintsOrigins")]
        public List<FcTransmitBlueprintOriginDto> BlueprintsOrigins { get; set; }

        #endregion Properties
    }
}
