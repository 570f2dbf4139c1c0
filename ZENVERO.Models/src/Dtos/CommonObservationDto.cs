/*
 * An entry of a shared observation library tied to a trade. It holds a single name and, under a
 * separate key, a TranslationListDto of localised names.
 */
using ZENVERO.Models.Interfaces;
using Newtonsoft.Json;
using System;

namespace ZENVERO.Models.Dtos
{
    public class CommonObservationDto : ILocalizableDto
    {
        [JsonProperty("id")]
        public Guid Id { get; set; }

        [JsonProperty("trade_id")]
        public Guid TradeId { get; set; }

        /// <summary>
        /// Name and Names come from different JSON keys and are filled independently.
        /// </summary>
        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("names")]
        public TranslationListDto Names { get; set; }
    }
}
