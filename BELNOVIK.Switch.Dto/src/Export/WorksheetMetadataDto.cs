/*
 * Worksheet fields for building, level and stairwell as strings, plus a numeric text size that
 * defaults to 0 when absent.
 */
using Newtonsoft.Json;

namespace BELNOVIK.Switch.Dto.Export
{
    public class WorksheetMetadataDto
    {
        [JsonProperty("Building")] public string Building { get; set; }

        [JsonProperty("Level")] public string Level { get; set; }

        [JsonProperty("Stairwell")] public string Stairwell { get; set; }

        [JsonProperty("TextSize")] public double TextSize { get; set; }
    }
}
