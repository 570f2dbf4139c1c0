/*
 * A 2D point with double X and Y, read from the keys x and y.
 */
using Newtonsoft.Json;

namespace ZENVERO.Models.Dtos.Metadata
{
    public class PointDto
    {
        [JsonProperty("x")]
        public double X { get; set; }

        [JsonProperty("y")]
        public double Y { get; set; }
    }
}
