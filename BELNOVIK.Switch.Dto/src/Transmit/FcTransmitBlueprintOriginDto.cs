/*
 * Records where one blueprint sits for a discipline: origin, scale factors and rotation, keyed by
 * blueprint and discipline ids; worksheets list these in BlueprintsOrigins.
 */
using Newtonsoft.Json;
using System;

namespace BELNOVIK.Switch.Dto.Transmit
{
    public class FcTransmitBlueprintOriginDto
    {
        #region Properties

        [JsonProperty("Id")]
        public Guid Id { get; set; }

        [JsonProperty("Origin")]
        public FcTransmitPoint3DDto Origin { get; set; }

        [JsonProperty("ScaleFactors")]
        public FcTransmitPoint3DDto ScaleFactors { get; set; }

        [JsonProperty("Rotation")]
        public double Rotation { get; set; }

        /// <summary>
        /// Non-nullable Guid, so an absent key leaves the default value rather than null.
        /// </summary>
        [JsonProperty("BlueprintId")]
        public Guid BlueprintId { get; set; }

        [JsonProperty("DisciplineId")]
        public Guid DisciplineId { get; set; }

        #endregion Properties
    }
}
