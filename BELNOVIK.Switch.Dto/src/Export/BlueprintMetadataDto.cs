/*
 * JSON shape for blueprint metadata; Origin and ScaleFactors reuse PointDto without a converter,
 * so each serializes as an object with X, Y and Z keys.
 */
using System;
using Newtonsoft.Json;

namespace BELNOVIK.Switch.Dto.Export
{
    public class BlueprintMetadataDto
    {
        [JsonProperty("FileName")] public string FileName { get; set; }

        [JsonProperty("Origin")] public PointDto Origin { get; set; }

        [JsonProperty("Rotation")] public double Rotation { get; set; }

        [JsonProperty("ScaleFactors")] public PointDto ScaleFactors { get; set; }

        [JsonProperty("Index")] public string Index { get; set; }

        /// <summary>
        /// Nullable, so an absent or null LastWriteTime stays null instead of becoming
        /// DateTime.MinValue.
        /// </summary>
        [JsonProperty("LastWriteTime")] public DateTime? LastWriteTime { get; set; }
    }
}
