/*
 * JSON shape for one zone: angle with north and its validity flag, height and width, names, tags,
 * the owning sector's name and its polygon. Name maps to the ZoneName key and Polygon to Polyline,
 * matching ZoneSectorDto.
 */
using Newtonsoft.Json;

namespace BELNOVIK.Switch.Dto.Export
{
    public class ZoneMetadataDto
    {
        [JsonProperty("AngleWithNorth")] public double AngleWithNorth { get; set; }

        [JsonProperty("HasValidNorth")] public bool HasValidNorth { get; set; }

        [JsonProperty("Height")] public double Height { get; set; }

        [JsonProperty("ZoneName")] public string Name { get; set; }

        [JsonProperty("Polyline")] public PolylineDto Polygon { get; set; }

        [JsonProperty("SectorName")] public string SectorName { get; set; }

        [JsonProperty("ShortName")] public string ShortName { get; set; }

        /// <summary>
        /// The view and sub-view names and ranks are left out of the output when null, so a zone
        /// without them emits none of these four keys; the ranks are int? so they can be null.
        /// </summary>
        [JsonProperty("SubViewName", NullValueHandling = NullValueHandling.Ignore)]
        public string SubViewName { get; set; }

        [JsonProperty("SubViewRank", NullValueHandling = NullValueHandling.Ignore)]
        public int? SubViewRank { get; set; }

        [JsonProperty("Tags")] public string[] Tags { get; set; }

        [JsonProperty("ViewName", NullValueHandling = NullValueHandling.Ignore)]
        public string ViewName { get; set; }

        [JsonProperty("ViewRank", NullValueHandling = NullValueHandling.Ignore)]
        public int? ViewRank { get; set; }

        [JsonProperty("Width")] public double Width { get; set; }
    }
}
