/*
 * Pairs a sector's metadata, under the Sector key, with software details.
 */
using Newtonsoft.Json;

namespace BELNOVIK.Switch.Dto.Export
{
    public class SectorWrapperDto
    {
        [JsonProperty("Sector")] public SectorMetadataDto SectorMetadata { get; set; }

        [JsonProperty("Software")] public SoftwareDto Software { get; set; }
    }
}
