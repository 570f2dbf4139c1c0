/*
 * Search text and a roles value, both strings; roles is a single string, not a list.
 */
using Newtonsoft.Json;

namespace ZENVERO.Models.Dtos
{
    public class SearchOrgaDto
    {
        [JsonProperty("search")]
        public string Search { get; set; }
        
        [JsonProperty("roles")]
        public string Roles { get; set; }
    }
}
