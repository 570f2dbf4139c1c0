/*
 * A folder node that extends LocalisationDto with a parent folder link, zoning media as a file and
 * as JSON, its own id, a level and a sources summary string.
 */
using Newtonsoft.Json;

namespace ZENVERO.Models.Dtos
{
    public class FolderDto : LocalisationDto
    {
        [JsonProperty("parent_folder_id")]
        public string ParentId { get; set; }

        [JsonProperty("zoning_media")]
        public MediaResourceDto ZoningMedia { get; set; }

        [JsonProperty("json_zoning_media")]
        public MediaResourceDto ZoningJson { get; set; }

        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("sources_contained")]
        public string SourcesContained { get; set; }

        /// <summary>
        /// A ushort holds levels from 0 to 65535. A negative or larger number in the JSON fails
        /// deserialisation.
        /// </summary>
        [JsonProperty("level")]
        public ushort Level { get; set; }
    }
}
