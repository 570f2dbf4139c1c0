/*
 * Workspace entry: Guid id, name, whether it has children, a media resource, the creator id as a
 * string and a creation time.
 */
using System;
using Newtonsoft.Json;

namespace ZENVERO.Models.Dtos
{
    public class WorkspaceDto
    {
        [JsonProperty("id")]
        public Guid Id { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("has_children")]
        public bool HasChildren { get; set; }

        [JsonProperty("media_resource")]
        public MediaResourceDto MediaResource { get; set; }

        [JsonProperty("created_by")]
        public string CreatedById { get; set; }

        /// <summary>
        /// DateTime, so a created_at value that cannot be parsed makes deserialization fail.
        /// </summary>
        [JsonProperty("created_at")]
        public DateTime CreatedAt { get; set; }
    }
}
