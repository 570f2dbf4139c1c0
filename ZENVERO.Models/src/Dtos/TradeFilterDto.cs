/*
 * Paging filter: with the defaults, a new filter asks for up to 9999 items starting at offset 0,
 * optionally limited to one module_id.
 */
using Newtonsoft.Json;

namespace ZENVERO.Models.Dtos
{
    public class TradeFilterDto
    {
        [JsonProperty("offset")]
        public int Offset { get; set; } = 0;

        [JsonProperty("limit")]
        public int Limit { get; set; } = 9999;

        [JsonProperty("module_id")]
        public string ModuleId { get; set; }
    }
}
