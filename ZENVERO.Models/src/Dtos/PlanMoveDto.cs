/*
 * A request body that moves several plans into one folder: the target parent id and the ids of the
 * moved plans.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace ZENVERO.Models.Dtos
{
    public class PlanMoveDto
    {
        [JsonProperty("parent_folder_id")]
        public string ParentId { get; set; }

        [JsonProperty("moved_plan_ids")]
        public List<string> ChildIds { get; set; }
    }
}
