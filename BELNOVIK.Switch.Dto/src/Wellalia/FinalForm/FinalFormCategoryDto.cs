/*
 * Holds one final-form category as exchanged in PascalCase JSON, with both an integer Id and a
 * Guid Uuid.
 */
using System;
using Newtonsoft.Json;

namespace BELNOVIK.Switch.Dto.Wellalia.FinalForm
{
    public class FinalFormCategoryDto
    {
        /// <summary>
        /// CreatedAt and UpdatedAt are non-nullable, so a JSON null for either throws; only
        /// DeletedAt accepts null.
        /// </summary>
        [JsonProperty("CreatedAt")]
        public DateTime CreatedAt { get; set; }

        [JsonProperty("DeletedAt")]
        public DateTime? DeletedAt { get; set; }

        [JsonProperty("Id")]
        public Int32 Id { get; set; }

        [JsonProperty("Name")]
        public string Name { get; set; }

        [JsonProperty("UpdatedAt")]
        public DateTime UpdatedAt { get; set; }

        [JsonProperty("Uuid")]
        public Guid Uuid { get; set; }
    }
}
