/*
 * A project phase with an id, order, name, localised names and an enabled flag, implementing
 * ILocalizableDto.
 */
using ZENVERO.Models.Interfaces;
using Newtonsoft.Json;

namespace ZENVERO.Models.Dtos
{
    public class PhaseDto : ILocalizableDto
    {
        [JsonProperty("id")]
        public string Id { get; set; }

        /// <summary>
        /// The internal setter stops assignment from outside this assembly. Newtonsoft still fills
        /// the property because JsonProperty marks it.
        /// </summary>
        [JsonProperty("order")]
        public decimal Order { get; internal set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("names")]
        public TranslationListDto Names { get; set; }

        [JsonProperty("enabled")]
        public bool Enabled { get; set; }
    }
}
