/*
 * Task category record under snake_case keys, with its project, quantity settings, counts and an
 * optional nested task family beside its id.
 */
using Newtonsoft.Json;
using System;

namespace BELNOVIK.Switch.Dto.Wellalia
{
    public class FcTasksCategoryDto
    {
        #region Properties

        [JsonProperty("deleted_at")]
        public DateTime? DeletedAt { get; set; }

        [JsonProperty("created_at")]
        public DateTime? CreatedAt { get; set; }

        [JsonProperty("id")]
        public int Id { get; set; }

        [JsonProperty("is_update_restricted_to_creators_group")]
        public bool? IsUpdateRestrictedToCreatorsGroup { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        /// <summary>
        /// Non-nullable int, unlike most ids here, so an absent key reads as 0.
        /// </summary>
        [JsonProperty("project_id")]
        public int ProjectId { get; set; }

        [JsonProperty("quantity_management_type")]
        public int? QuantityManagementType { get; set; }

        [JsonProperty("quantity_type")]
        public int? QuantityType { get; set; }

        [JsonProperty("task_family_id")]
        public Guid? TaskFamilyId { get; set; }

        /// <summary>
        /// PascalCase key among snake_case ones; it carries the nested object, while task_family_id
        /// carries only its id.
        /// </summary>
        [JsonProperty("TaskFamily")]
        public FcTasksFamilyDto TaskFamily { get; set; }

        /// <summary>
        /// Property names differ from their keys: TaskCount reads tasks_count, and UpdateAt below
        /// reads updated_at.
        /// </summary>
        [JsonProperty("tasks_count")]
        public int? TaskCount { get; set; }

        [JsonProperty("unit_name")]
        public string UnitName { get; set; }

        [JsonProperty("updated_at")]
        public DateTime? UpdateAt { get; set; }

        [JsonProperty("uuid")]
        public Guid? Uuid { get; set; }
        #endregion Properties
    }
}
