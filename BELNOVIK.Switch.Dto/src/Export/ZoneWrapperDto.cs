/*
 * Groups a zone's info under ZoneInfos, its metadata under SubView, and software details under
 * Software.
 */
using Newtonsoft.Json;

namespace BELNOVIK.Switch.Dto.Export
{
    public class ZoneWrapperDto
    {
        [JsonProperty("ZoneInfos")] public ZoneInfoDto ZoneInfo { get; set; }

        [JsonProperty("SubView")] public ZoneMetadataDto ZoneMetadata { get; set; }

        [JsonProperty("Software")] public SoftwareDto Software { get; set; }
    }
}
