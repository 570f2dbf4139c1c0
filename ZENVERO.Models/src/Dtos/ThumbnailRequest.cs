/*
 * Thumbnail description sent as JSON: id, MIME type, display name, MD5, size and dimensions, plus
 * the image data as a string.
 */
using Newtonsoft.Json;

namespace ZENVERO.Models.Dtos
{
    public class ThumbnailRequest
    {
        [JsonProperty("thumbnail_id")]
        public string ThumbnailId { get; set; }

        [JsonProperty("thumbnail_mime_type")]
        public string MimeType { get; set; }

        [JsonProperty("thumbnail_display_name")]
        public string DisplayName { get; set; }

        [JsonProperty("thumbnail_md5")]
        public string Md5 { get; set; }

        /// <summary>
        /// Size, Width and Height are nullable, so each one can be left out independently of the
        /// others.
        /// </summary>
        [JsonProperty("thumbnail_size")]
        public long? Size { get; set; }

        [JsonProperty("thumbnail_width")]
        public decimal? Width { get; set; }

        [JsonProperty("thumbnail_height")]
        public decimal? Height { get; set; }

        /// <summary>
        /// String-typed, so the image bytes must be encoded as text before they are set here.
        /// </summary>
        [JsonProperty("thumbnail_data")]
        public string DataBase64 { get; set; }
    }
}
