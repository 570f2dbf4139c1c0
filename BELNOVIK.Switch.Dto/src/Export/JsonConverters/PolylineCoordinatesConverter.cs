/*
 * Converts polygon rings between nested JSON number arrays and lists of PointDto. ReadJson loads
 * the whole array, treats each element as a ring and each ring element as a number array whose
 * first two values become X and Y. WriteJson emits the same three-level nesting, writing only X
 * and Y, so Z is lost on a round trip.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace BELNOVIK.Switch.Dto.Export.JsonConverters
{
    public class PolylineCoordinatesConverter : JsonConverter<List<List<PointDto>>>
    {
        public override List<List<PointDto>> ReadJson(JsonReader reader, Type objectType, List<List<PointDto>> existingValue,
            bool hasExistingValue,
            JsonSerializer serializer)
        {
            var jArray = JArray.Load(reader);

            var listDto = jArray.Select(e =>
            {
                var list = JArray.Load(e.CreateReader()).Select(f =>
                {
                    // Each point's numbers are read as doubles; fewer than two makes the indexing
                    // below throw, and any value after the second, such as a Z, is dropped.
                    var values = f.Values<double>().ToArray();

                    // For [[[1.5, 2.0]]] the result is one ring holding one point with X 1.5, Y
                    // 2.0 and Z left at 0.
                    var x = values[0];
                    var y = values[1];

                    return new PointDto { X = x, Y = y };
                }).ToList();

                return list;
            }).ToList();

            return listDto;
        }

        public override void WriteJson(JsonWriter writer, List<List<PointDto>> value, JsonSerializer serializer)
        {
            writer.WriteStartArray();

            foreach (var coords in value)
            {
                writer.WriteStartArray();

                foreach (var coord in coords)
                {
                    writer.WriteStartArray();

                    serializer.Serialize(writer, coord.X);
                    serializer.Serialize(writer, coord.Y);

                    writer.WriteEndArray();
                }

                writer.WriteEndArray();
            }

            writer.WriteEndArray();
        }
    }
}
