/*
 * An organisation role made of an id and a name.
 */
using Newtonsoft.Json;

namespace ZENVERO.Models.Dtos
{
    public class OrganizationRoleDto
    {
        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }
    }
}
