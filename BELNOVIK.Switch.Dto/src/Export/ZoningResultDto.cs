/*
 * Zoning result holding a text size and the zones as FcTransmitZoneDto items from the Transmit
 * namespace.
 */
using System.Collections.Generic;
using BELNOVIK.Switch.Dto.Transmit;
using Newtonsoft.Json;

namespace BELNOVIK.Switch.Dto.Export
{
    public class ZoningResultDto
    {
        [JsonProperty("TextSize")] public double TextSize { get; set; }

        [JsonProperty("Zones")] public List<FcTransmitZoneDto> Zones { get; set; }
    }
}
