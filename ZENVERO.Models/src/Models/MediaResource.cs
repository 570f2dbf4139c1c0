/*
 * Stored media file description with a URL, size, checksum, dimensions and a local download path.
 */
using System;

namespace ZENVERO.Models.Models
{
    [Serializable]
    public class MediaResource
    {
        /// <summary>
        /// A new string Guid is made for each instance unless a stored value replaces it.
        /// </summary>
        public string Id { get; set; } = Guid.NewGuid().ToString();
        public string MimeType { get; set; }
        public string Url { get; set; }
        public long BytesSize { get; set; }
        public string Md5 { get; set; }
        public string FileName { get; set; }
        public string Label { get; set; }
        public decimal? Height { get; set; }
        public decimal? Width { get; set; }
        /// <summary>
        /// Local path of the downloaded copy; it is not derived from Url.
        /// </summary>
        public string DownloadedPath { get; set; }
        public DateTime CreatedAt { get; set; }
        public DateTime UpdatedAt { get; set; }
        public DateTime? DeletedAt { get; set; }
    }
}
