/*
 * A module with a name, localised names, icon, colour, order, type string, enabled flag and nested
 * settings, implementing ILocalizableDto.
 */
using ZENVERO.Models.Interfaces;
using Newtonsoft.Json;
using System;

namespace ZENVERO.Models.Dtos
{
    public class ModuleDto : ILocalizableDto
    {
        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("icon")]
        public string Icon { get; set; }

        [JsonProperty("color")]
        public string Color { get; set; }

        /// <summary>
        /// This has no JsonProperty, so Newtonsoft binds it by the member name Names.
        /// </summary>
        public TranslationListDto Names { get; set; }

        /// <summary>
        /// A non-nullable decimal, so a missing order reads as 0.
        /// </summary>
        [JsonProperty("order")]
        public decimal Order { get; set; }

        [JsonProperty("type")]
        public string Type { get; set; }

        [JsonProperty("enabled")]
        public bool Enabled { get; set; }

        /// <summary>
        /// A nested settings object. It stays null when the key is absent.
        /// </summary>
        [JsonProperty("settings")]
        public ModuleSettingsDto Settings { get; set; }
    }
}
