/*
 * A request body that lists media ids for a detach call, serialised with Newtonsoft.Json.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace ZENVERO.Models.Dtos
{
    public class DetachMediaDto
    {
        [JsonProperty("moved_plan_ids")]
        public List<string> MediaIds { get; set; }
    }
}
