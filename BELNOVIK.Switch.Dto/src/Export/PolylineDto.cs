/*
 * Polygon shape whose type string defaults to Polygon and whose rings pass through
 * PolylineCoordinatesConverter, so points serialize as two-number arrays instead of PointDto
 * objects.
 */
using System.Collections.Generic;
using BELNOVIK.Switch.Dto.Export.JsonConverters;
using Newtonsoft.Json;

namespace BELNOVIK.Switch.Dto.Export
{
    public class PolylineDto
    {
        [JsonProperty("type")] public string Type { get; set; } = "Polygon";

        // https://stackoverflow.com/questions/44536462/how-to-serialize-a-coordinate-consisting-of-numbers-using-newtonsoft-json/44539472#44539472
        [JsonProperty("coordinates")]
        [JsonConverter(typeof(PolylineCoordinatesConverter))]
        public List<List<PointDto>> Coordinates { get; set; }
    }
}
