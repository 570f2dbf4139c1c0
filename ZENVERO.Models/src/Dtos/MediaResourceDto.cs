/*
 * A media file as described by the back end: id, MIME type, download URL, byte size, MD5 hash,
 * file and display names, optional height and width, and timestamps kept as strings.
 */
using Newtonsoft.Json;

namespace ZENVERO.Models.Dtos
{
    public class MediaResourceDto
    {
        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("mime_type")]
        public string MimeType { get; set; }

        [JsonProperty("url")]
        public string Url { get; set; }

        /// <summary>
        /// A long holds sizes above 2 GB. A missing size reads as 0.
        /// </summary>
        [JsonProperty("size")]
        public long BytesSize { get; set; }

        /// <summary>
        /// The server's MD5 of the content. Comparing it with a local hash shows whether a local
        /// copy matches.
        /// </summary>
        [JsonProperty("md5")]
        public string Md5 { get; set; }

        [JsonProperty("file_name")]
        public string FileName { get; set; }

        /// <summary>
        /// The display_name key is read into Label.
        /// </summary>
        [JsonProperty("display_name")]
        public string Label { get; set; }

        /// <summary>
        /// Height and width are nullable decimals and stay null when absent.
        /// </summary>
        [JsonProperty("height")]
        public decimal? Height { get; set; }

        [JsonProperty("width")]
        public decimal? Width { get; set; }

        [JsonProperty("created_at")]
        public string CreatedAt { get; set; }

        [JsonProperty("updated_at")]
        public string UpdatedAt { get; set; }

        [JsonProperty("deleted_at")]
        public string DeletedAt { get; set; }
    }
}
