using Newtonsoft.Json;
using System;

namespace BELNOVIK.Switch.Dto.Transmit
{
    /// <summary>
    /// Zone on a worksheet, with local and remote ids kept apart.
    /// </summary>
    public class FcTransmitZoneDto
    {
        #region Properties

        /// <summary>
        /// Nullable long, so zones without this id stay null.
        /// </summary>
        [JsonProperty("AcadId")]
        public long? AcadId { get; set; }

        /// <summary>
        /// The key spells "WellaLiaId" while disciplines and worksheets use "WellaliaId"; the
        /// casing must match each contract.
        /// </summary>
        [JsonProperty("WellaLiaId")]
        public Guid? WellaLiaId { get; set; }

        [JsonProperty("Id")]
        public Guid Id { get; set; }

        [JsonProperty("Name")]
        public string Name { get; set; }

        [JsonProperty("WorksheetId")]
        public Guid? WorksheetId { get; set; }

        #endregion Properties
    }
}
