/*
 * A request body that moves several folders under one parent: the target parent id and the ids of
 * the moved folders.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace ZENVERO.Models.Dtos
{
    public class LocalisationMoveDto
    {
        /// <summary>
        /// With default settings, a null ParentId is written as JSON null.
        /// </summary>
        [JsonProperty("parent_folder_id")]
        public string ParentId { get; set; }

        [JsonProperty("moved_folder_ids")]
        public List<string> ChildIds { get; set; }
    }
}
