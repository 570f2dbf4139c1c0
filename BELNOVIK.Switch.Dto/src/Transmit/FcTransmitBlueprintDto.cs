/*
 * Abstract base for blueprint files, adding checksums, placement and nested cross-references to
 * the file fields; only its concrete subclasses can be deserialized.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace BELNOVIK.Switch.Dto.Transmit
{
    public abstract class FcTransmitBlueprintDto : FcTransmitFileDto
    {
        #region Properties

        [JsonProperty("CleanMd5")]
        public string CleanMd5 { get; set; }

        [JsonProperty("Index")]
        public string Index { get; set; }

        [JsonProperty("Origin")]
        public FcTransmitPoint3DDto Origin { get; set; }

        [JsonProperty("OriginalMd5")]
        public string OriginalMd5 { get; set; }

        [JsonProperty("Rotation")]
        public double Rotation { get; set; }

        [JsonProperty("ScaleFactors")]
        public FcTransmitPoint3DDto ScaleFactors { get; set; }

        /// <summary>
        /// Each cross-reference is itself a blueprint with its own XRefs list, so references can
        /// nest to any depth in the JSON.
        /// </summary>
        [JsonProperty("XRefs")]
        public List<FcTransmitBlueprintXRefDto> XRefs { get; set; }

        #endregion Properties
    }
}
