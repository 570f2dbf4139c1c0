/*
 * A trade with id, localized names, client timestamps, enabled and pinned flags, its common
 * observations and an optional module id; it implements ILocalizableDto.
 */
using System;
using System.Collections.Generic;
using ZENVERO.Models.Interfaces;
using Newtonsoft.Json;

namespace ZENVERO.Models.Dtos
{
    public class TradeDto : ILocalizableDto
    {
        [JsonProperty("id")]
        public Guid Id { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("names")]
        public TranslationListDto Names { get; set; }

        /// <summary>
        /// DateTime rather than string, so Newtonsoft parses these values on reading, and a
        /// malformed value makes deserialization fail.
        /// </summary>
        [JsonProperty("client_created_at")]
        public DateTime ClientCreatedAt { get; set; }

        [JsonProperty("client_update_at")]
        public DateTime ClientUpdatedAt { get; set; }

        [JsonProperty("enabled")]
        public bool Enabled { get; set; }

        [JsonProperty("is_pinned")]
        public bool IsPinned { get; set; }

        [JsonProperty("common_observations")]
        public List<CommonObservationDto> CommonObservations { get; set; }

        /// <summary>
        /// Nullable, so a trade with no module keeps null here.
        /// </summary>
        [JsonProperty("module_id")]
        public Guid? ModuleId { get; set; }
    }
}
