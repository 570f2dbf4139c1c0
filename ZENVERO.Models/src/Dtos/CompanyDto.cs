/*
 * A company record read from JSON. Id is kept as a string rather than a Guid, so no format check
 * happens on read.
 */
using Newtonsoft.Json;

namespace ZENVERO.Models.Dtos
{
    public class CompanyDto
    {
        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("enabled")]
        public bool Enabled { get; set; }
    }
}
