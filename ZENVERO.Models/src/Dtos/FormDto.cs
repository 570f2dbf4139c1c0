/*
 * A form definition: localised names and descriptions, an optional template link, the statuses it
 * allows, an enabled flag and a version number.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace ZENVERO.Models.Dtos
{
    public class FormDto
    {
        [JsonProperty("id")]
        public Guid Id { get; set; }

        [JsonProperty("names")]
        public TranslationListDto Names { get; set; }

        [JsonProperty("descriptions")]
        public TranslationListDto Descriptions { get; set; }

        /// <summary>
        /// Nullable, so an absent or null template id stays null.
        /// </summary>
        [JsonProperty("form_template_id")]
        public Guid? FormTemplateId { get; set; }

        /// <summary>
        /// Newtonsoft fills this IEnumerable with a List. It stays null when the key is missing.
        /// </summary>
        [JsonProperty("form_statuses")]
        public IEnumerable<StatusDto> FormStatuses { get; set; }

        [JsonProperty("enabled")]
        public bool Enabled { get; set; }

        /// <summary>
        /// A plain int, so a missing version reads as 0.
        /// </summary>
        [JsonProperty("version")]
        public int Version { get; set; }
    }
}
