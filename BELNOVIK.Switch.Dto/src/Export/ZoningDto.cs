/*
 * Zoning settings: a language string, a count of staircase sectors and a ZoningTypeDto value.
 */
using Newtonsoft.Json;

namespace BELNOVIK.Switch.Dto.Export
{
    public class ZoningDto
    {
        [JsonProperty("Language")] public string Language { get; set; }

        [JsonProperty("NbStaircaseSectors")] public int NbStaircaseSectors { get; set; }

        [JsonProperty("ZoningType")] public ZoningTypeDto ZoningType { get; set; }
    }
}
