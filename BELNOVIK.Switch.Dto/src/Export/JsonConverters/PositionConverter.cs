/*
 * Maps PointDto to a JSON object keyed by Longitude and Latitude: X is read from and written to
 * Longitude, Y to Latitude. Reading ignores any Altitude and sets Z to 0; writing emits Altitude
 * as null, so Z never reaches the output.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace BELNOVIK.Switch.Dto.Export.JsonConverters
{
    internal class PositionConverter : JsonConverter<PointDto>
    {
        public override PointDto ReadJson(JsonReader reader, Type objectType, PointDto existingValue, bool hasExistingValue,
            JsonSerializer serializer)
        {
            var jObject = JObject.Load(reader);

            var longitude = jObject.Value<double>("Longitude");
            var latitude = jObject.Value<double>("Latitude");

            var pointDto = new PointDto { X = longitude, Y = latitude, Z = 0 };

            return pointDto;
        }

        public override void WriteJson(JsonWriter writer, PointDto value, JsonSerializer serializer)
        {
            writer.WriteStartObject();
            // Keys are written in the fixed order Altitude, Latitude, Longitude.
            writer.WritePropertyName("Altitude");
            serializer.Serialize(writer, null);
            writer.WritePropertyName("Latitude");
            serializer.Serialize(writer, value.Y);
            writer.WritePropertyName("Longitude");
            serializer.Serialize(writer, value.X);
            writer.WriteEndObject();
        }
    }
}
