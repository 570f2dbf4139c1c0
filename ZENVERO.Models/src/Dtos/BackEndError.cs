/*
 * Shapes of error bodies sent back by the back end, read with Newtonsoft.Json. One carries a code,
 * a message and messages grouped by key; the other only a code and a message.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace ZENVERO.Models.Dtos
{
    public class BackEndError
    {
        [JsonProperty("code")]
        public string Code { get; set; }

        [JsonProperty("message")]
        public string Message { get; set; }

        /// <summary>
        /// Each key maps to its own list of messages, so one key can report several problems.
        /// </summary>
        [JsonProperty("errors")]
        public Dictionary<object, List<string>> Errors { get; set; }
    }

    public class BackEndError2
    {
        [JsonProperty("code")]
        public string Code { get; set; }
        [JsonProperty("message")]
        public string Message { get; set; }
    }
}
