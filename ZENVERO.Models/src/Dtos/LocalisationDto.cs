/*
 * The base shape shared by FolderDto and PlanDto. It holds identity, name, sort order, main media
 * and thumbnail, free-form metadata, a start/end position pair, audit fields and counters of
 * observations and form instances.
 */
using Newtonsoft.Json;

namespace ZENVERO.Models.Dtos
{
    public class LocalisationDto
    {
        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        /// <summary>
        /// A nullable decimal, so an unset order stays null. Fractional orders such as 1.5 are kept
        /// exactly, without binary rounding.
        /// </summary>
        [JsonProperty("order")]
        public decimal? Order { get; set; }

        [JsonProperty("media_resource")]
        public MediaResourceDto MediaResource { get; set; }

        [JsonProperty("thumbnail")]
        public MediaResourceDto ThumbNail { get; set; }

        /// <summary>
        /// Metadata is one opaque string. Any structure inside it is left to the callers.
        /// </summary>
        [JsonProperty("metadata")]
        public string MetaData { get; set; }

        /// <summary>
        /// Both positions are nullable ints and are set independently. No rule here ties start to
        /// end.
        /// </summary>
        [JsonProperty("start_position")]
        public int? StartPosition { get; set; }
        [JsonProperty("end_position")]
        public int? EndPosition { get; set; }

        [JsonProperty("enabled")]
        public bool Enabled { get; set; }

        /// <summary>
        /// Timestamps are raw strings, so no parsing happens on read.
        /// </summary>
        [JsonProperty("created_at")]
        public string CreatedAt { get; set; }

        [JsonProperty("updated_at")]
        public string UpdatedAt { get; set; }

        [JsonProperty("deleted_at")]
        public string DeletedAt { get; set; }

        [JsonProperty("created_by")]
        public string CreatedById { get; set; }

        [JsonProperty("updated_by")]
        public string UpdatedById { get; set; }

        [JsonProperty("deleted_by")]
        public string DeletedById { get; set; }

        /// <summary>
        /// The counters are plain ints. A missing key reads as 0, which cannot be told apart from a
        /// real count of zero.
        /// </summary>
        [JsonProperty("observations_counter")]
        public int NumberOfObservations { get; set; }

        [JsonProperty("form_instances_counter")]
        public int NumberOfForms { get; set; }
    }
}
