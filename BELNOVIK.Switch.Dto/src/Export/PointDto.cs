/*
 * Three-coordinate point serialized as an object with X, Y and Z keys unless a converter replaces
 * that shape.
 */
using Newtonsoft.Json;

namespace BELNOVIK.Switch.Dto.Export
{
    public class PointDto
    {
        [JsonProperty("X")] public double X { get; set; }

        [JsonProperty("Y")] public double Y { get; set; }

        [JsonProperty("Z")] public double Z { get; set; }
    }
}
