/*
 * A document record exchanged with the back end: type, optional internal version, attached media
 * resource, parent link, enabled flag and audit fields.
 */
using ZENVERO.Models.Models.Enums;
using Newtonsoft.Json;
using System;

namespace ZENVERO.Models.Dtos
{
    public class FcDocumentDto
    {
        [JsonProperty("id")]
        public string Id { get; set; }

        /// <summary>
        /// By default Newtonsoft writes this enum as its number. When reading, it accepts either
        /// the number or the member name.
        /// </summary>
        [JsonProperty("type")]
        public FcDocumentType Type { get; set; }

        /// <summary>
        /// Nullable, so a missing or null internal_version stays null instead of becoming 0.
        /// </summary>
        [JsonProperty("internal_version")]
        public int? InternalVersion { get; set; }

        [JsonProperty("media_resource")]
        public MediaResourceDto Source { get; set; }

        [JsonProperty("enabled")]
        public bool Enabled { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("parent_id")]
        public string ParentId { get; set; }

        /// <summary>
        /// Timestamps stay raw strings, so no date parsing or time-zone shift happens on read.
        /// Callers must parse them.
        /// </summary>
        [JsonProperty("created_at")]
        public string CreatedAt { get; set; }

        [JsonProperty("updated_at")]
        public string UpdatedAt { get; set; }

        [JsonProperty("deleted_at")]
        public string DeletedAt { get; set; }

        /// <summary>
        /// The created, updated and deleted fields hold user ids as strings, not user objects.
        /// </summary>
        [JsonProperty("created_by")]
        public string CreatedById { get; set; }

        [JsonProperty("updated_by")]
        public string UpdatedById { get; set; }

        [JsonProperty("deleted_by")]
        public string DeletedById { get; set; }

        /// <summary>
        /// The client_* times are kept apart from the server's created_at and updated_at.
        /// </summary>
        [JsonProperty("client_created_at")]
        public string ClientCreatedAt { get; set; }

        [JsonProperty("client_updated_at")]
        public string ClientUpdatedAt { get; set; }
    }
}
