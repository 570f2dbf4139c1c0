/*
 * One translation: its text under translation and its locale under localization, with a Guid id.
 */
using System;
using Newtonsoft.Json;

namespace ZENVERO.Models.Dtos
{
	public class TranslationDto
	{
        [JsonProperty("id")]
        public Guid Id { get; set; }

        [JsonProperty("translation")]
        public string Name { get; set; }

        [JsonProperty("localization")]
        public string Locale { get; set; }
	}
}
