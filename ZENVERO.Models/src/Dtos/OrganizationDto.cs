/*
 * An organisation's id, name, logo media and public id.
 */
using Newtonsoft.Json;

namespace ZENVERO.Models.Dtos
{
    public class OrganizationDto
    {
        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("logo")]
        public MediaResourceDto Logo { get; set; }

        /// <summary>
        /// public_id is read apart from id and is a separate value.
        /// </summary>
        [JsonProperty("public_id")]
        public string PublicId { get; set; }
    }
}
