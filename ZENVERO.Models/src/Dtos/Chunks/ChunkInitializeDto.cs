/*
 * Request body that opens a chunked upload: it describes the whole file by byte count, MIME type,
 * name and MD5, plus optional current and previous media ids.
 */
using Newtonsoft.Json;

namespace ZENVERO.Models.Dtos.Chunks
{
    public class ChunkInitializeDto
    {
        /// <summary>
        /// An int, so a total above int.MaxValue (about 2 GB) cannot be expressed here.
        /// </summary>
        [JsonProperty("total_bytes")]
        public int TotalBytes { get; set; }

        [JsonProperty("mime_type")]
        public string MimeType { get; set; }

        [JsonProperty("filename")]
        public string FileName { get; set; }

        [JsonProperty("md5")]
        public string MD5 { get; set; }

        [JsonProperty("media_id")]
        public string MediaId { get; set; }
        
        [JsonProperty("previous_media_id")]
        public string PreviousMediaId { get; set; }
    }
}
