/*
 * JSON shape for one sector: its angle with north, a validity flag for that angle, width and
 * height in meters, tags and its zones. Name is stored under the SectorName key and ZonesData
 * under Zones.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace BELNOVIK.Switch.Dto.Export
{
    public class SectorMetadataDto
    {
        [JsonProperty("AngleWithNorth")] public double AngleWithNorth { get; set; }

        [JsonProperty("HasValidNorth")] public bool HasValidNorth { get; set; }

        [JsonProperty("HeightMeters")] public double HeightMeters { get; set; }

        [JsonProperty("SectorName")] public string Name { get; set; }

        [JsonProperty("Tags")] public List<string> Tags { get; set; }

        [JsonProperty("WidthMeters")] public double WidthMeters { get; set; }

        [JsonProperty("Zones")] public List<ZoneSectorDto> ZonesData { get; set; }
    }
}
