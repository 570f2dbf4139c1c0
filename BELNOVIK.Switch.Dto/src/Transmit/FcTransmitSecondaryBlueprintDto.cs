/*
 * Blueprint belonging to a secondary discipline, with a nullable link back to that discipline's
 * id.
 */
using Newtonsoft.Json;
using System;

namespace BELNOVIK.Switch.Dto.Transmit
{
    public class FcTransmitSecondaryBlueprintDto : FcTransmitBlueprintDto
    {
        #region Properties

        [JsonProperty("SecondaryDisciplineId")]
        public Guid? SecondaryDisciplineId { get; set; }

        #endregion Properties
    }
}
