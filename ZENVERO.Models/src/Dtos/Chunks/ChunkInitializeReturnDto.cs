/*
 * Reply to a chunk initialization: the chunk_id later chunk calls refer to, the media id, a
 * minimum chunk size and an expiry.
 */
using Newtonsoft.Json;

namespace ZENVERO.Models.Dtos.Chunks
{
    public class ChunkInitializeReturnDto
    {
        /// <summary>
        /// The unit, seconds, appears only in the JSON key; the property name carries none.
        /// </summary>
        [JsonProperty("expires_after_secs")]
        public double ExpiresAfter { get; set; }

        [JsonProperty("chunk_id")]
        public string ChunkId { get; set; }

        [JsonProperty("media_id")]
        public string MediaId { get; set; }

        [JsonProperty("min_chunk_size")]
        public int MinChunkSize { get; set; }
    }
}
