/*
 * Zone entry inside a sector: color, names, polygon and text layout values. The three text
 * positions go through PositionConverter, so each is written as an Altitude, Latitude and
 * Longitude object and read back with Z set to 0.
 */
using BELNOVIK.Switch.Dto.Export.JsonConverters;
using Newtonsoft.Json;

namespace BELNOVIK.Switch.Dto.Export
{
    public class ZoneSectorDto
    {
        [JsonProperty("Color")] public string Color { get; set; }

        [JsonProperty("ZoneName")] public string Name { get; set; }

        [JsonProperty("Polyline")] public PolylineDto Polygon { get; set; }

        [JsonProperty("ShortName")] public string ShortName { get; set; }

        /// <summary>
        /// TextHeight and TextWidth are plain doubles that default to 0 when their keys are absent.
        /// </summary>
        [JsonProperty("TextHeight")] public double TextHeight { get; set; }

        [JsonProperty("TextPosition")]
        [JsonConverter(typeof(PositionConverter))]
        public PointDto TextPosition { get; set; }

        [JsonProperty("TextPositionBRC")]
        [JsonConverter(typeof(PositionConverter))]
        public PointDto TextPositionBrc { get; set; }

        [JsonProperty("TextPositionULC")]
        [JsonConverter(typeof(PositionConverter))]
        public PointDto TextPositionUlc { get; set; }

        [JsonProperty("TextWidth")] public double TextWidth { get; set; }
    }
}
