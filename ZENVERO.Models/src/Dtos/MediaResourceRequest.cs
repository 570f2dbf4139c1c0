/*
 * A flat upload payload for one media resource. Every key is prefixed with media_resource_, and
 * the file content travels inline as a Base64 string.
 */
using Newtonsoft.Json;

namespace ZENVERO.Models.Dtos
{
    public class MediaResourceRequest
    {
        [JsonProperty("media_resource_id")]
        public string MediaResourceId { get; set; }

        [JsonProperty("media_resource_mime_type")]
        public string MimeType { get; set; }

        [JsonProperty("media_resource_display_name")]
        public string DisplayName { get; set; }

        [JsonProperty("media_resource_md5")]
        public string Md5 { get; set; }

        /// <summary>
        /// Nullable, unlike MediaResourceDto.BytesSize, so an unset size is sent as null rather
        /// than 0.
        /// </summary>
        [JsonProperty("media_resource_size")]
        public long? Size { get; set; }

        [JsonProperty("media_resource_width")]
        public decimal? Width { get; set; }

        [JsonProperty("media_resource_height")]
        public decimal? Height { get; set; }

        /// <summary>
        /// Base64 turns every 3 bytes into 4 characters. A 3 MB file becomes about 4 MB of JSON
        /// text.
        /// </summary>
        [JsonProperty("media_resource_data")]
        public string DataBase64 { get; set; }
    }
}
