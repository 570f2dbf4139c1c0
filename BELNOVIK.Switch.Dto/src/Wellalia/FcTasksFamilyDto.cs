/*
 * Carries one tasks-family record in and out of JSON. Newtonsoft.Json maps each snake_case key
 * onto a property, and no member holds logic.
 */
using System;
using Newtonsoft.Json;

namespace BELNOVIK.Switch.Dto.Wellalia
{
    public class FcTasksFamilyDto
    {

        [JsonProperty("id")]
        public Guid Id { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("category")]
        public string Category { get; set; }

        /// <summary>
        /// The timestamps are nullable, so a JSON null or an absent key leaves them null rather
        /// than failing.
        /// </summary>
        [JsonProperty("deleted_at")]
        public DateTime? DeletedAt { get; set; }

        [JsonProperty("created_at")]
        public DateTime? CreatedAt { get; set; }

        /// <summary>
        /// Read and written under "updated_at": the JSON key, not the property name, decides
        /// matching.
        /// </summary>
        [JsonProperty("updated_at")]
        public DateTime? UpdateAt { get; set; }

        /// <summary>
        /// ProjectId is a plain int, so a JSON null here throws, while an absent key leaves 0.
        /// </summary>
        [JsonProperty("project_id")]
        public int ProjectId { get; set; }

        [JsonProperty("authorized_shape_type")]
        public int? AuthorizedShapeType { get; set; }

        [JsonProperty("authorized_unit_name")]
        public string AutorizedUnitName { get; set; }
    }

}
