/*
 * Blueprint belonging to the primary discipline, with a nullable link back to that discipline's
 * id.
 */
using Newtonsoft.Json;
using System;

namespace BELNOVIK.Switch.Dto.Transmit
{
    public class FcTransmitPrimaryBlueprintDto : FcTransmitBlueprintDto
    {
        #region Properties

        [JsonProperty("PrimaryDisciplineId")]
        public Guid? PrimaryDisciplineId { get; set; }

        #endregion Properties
    }
}
