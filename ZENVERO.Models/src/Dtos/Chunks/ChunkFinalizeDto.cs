/*
 * Carries only the chunk_id key, identifying one chunked upload to finish.
 */
using Newtonsoft.Json;

namespace ZENVERO.Models.Dtos.Chunks
{
    public class ChunkFinalizeDto
    {
        [JsonProperty("chunk_id")]
        public string ChunkId { get; set; }
    }
}
