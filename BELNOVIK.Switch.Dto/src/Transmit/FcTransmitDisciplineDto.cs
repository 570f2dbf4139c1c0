/*
 * Abstract base holding the identity, name, rank and entity flag shared by primary, secondary and
 * Revit disciplines.
 */
using Newtonsoft.Json;
using System;

namespace BELNOVIK.Switch.Dto.Transmit
{
    public abstract class FcTransmitDisciplineDto
    {
        #region Properties

        /// <summary>
        /// Nullable, so a missing or null link stays null instead of a default Guid.
        /// </summary>
        [JsonProperty("WellaliaId")]
        public Guid? WellaliaId { get; set; }

        [JsonProperty("HasEntities")]
        public bool HasEntities { get; set; }

        [JsonProperty("Id")]
        public Guid Id { get; set; }

        [JsonProperty("Name")]
        public string Name { get; set; }

        [JsonProperty("Rank")]
        public int Rank { get; set; }

        #endregion Properties
    }
}
