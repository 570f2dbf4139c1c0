/*
 * A priority level with an id, name, colour, icon, position and localised names, implementing
 * ILocalizableDto.
 */
using ZENVERO.Models.Interfaces;
using Newtonsoft.Json;
using System;

namespace ZENVERO.Models.Dtos
{
    public class PriorityDto : ILocalizableDto
    {
        [JsonProperty("id")]
        public Guid Id { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        /// <summary>
        /// Colour and icon are free strings with no format check.
        /// </summary>
        [JsonProperty("color")]
        public string Color { get; set; }

        [JsonProperty("icon")]
        public string Icon { get; set; }

        /// <summary>
        /// A plain int, so a missing position reads as 0 and sorts first.
        /// </summary>
        [JsonProperty("position")]
        public int Position { get; set; }

        [JsonProperty("names")]
        public TranslationListDto Names { get; set; }
    }
}
