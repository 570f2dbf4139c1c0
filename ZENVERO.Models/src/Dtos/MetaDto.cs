/*
 * Response metadata: a boolean read from need_to_relaunch and a continuation token string from
 * continuous_token.
 */
using Newtonsoft.Json;

namespace ZENVERO.Models.Dtos
{
    public class MetaDto
    {
        [JsonProperty("need_to_relaunch")]
        public bool NeddRelaunch { get; set; }

        [JsonProperty("continuous_token")]
        public string ContinousToken { get; set; }
    }
}
