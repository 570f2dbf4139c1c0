/*
 * Secondary discipline with its blueprints, typed concretely so Newtonsoft.Json can instantiate
 * each list item.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace BELNOVIK.Switch.Dto.Transmit
{
    public class FcTransmitSecondaryDisciplineDto : FcTransmitDisciplineDto
    {
        #region Properties

        [JsonProperty("Blueprints")]
        public List<FcTransmitSecondaryBlueprintDto> Blueprints { get; set; }

        #endregion Properties
    }
}
