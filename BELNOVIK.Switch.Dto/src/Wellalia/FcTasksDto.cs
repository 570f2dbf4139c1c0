/*
 * Task record read from snake_case keys: identity, planned and achieved positions, quantities and
 * times, map position, ownership links and audit timestamps. Optional nested category, department
 * and user objects sit beside their ids.
 */
using Newtonsoft.Json;
using System;

namespace BELNOVIK.Switch.Dto.Wellalia
{
    public class FcTasksDto
    {
        #region Properties
        /// <summary>
        /// Id and LocalisationId are non-nullable ints and Uuid is a non-nullable Guid, so an
        /// explicit JSON null for any of them makes Newtonsoft.Json throw, while an absent key
        /// leaves the default.
        /// </summary>
        [JsonProperty("id")]
        public int Id { get; set; }

        [JsonProperty("localisation_id")]
        public int LocalisationId { get; set; }

        [JsonProperty("uuid")]
        public Guid Uuid { get; set; }

        [JsonProperty("critical")]
        public bool? Critical { get; set; }

        [JsonProperty("feasible")]
        public bool? Feasible { get; set; }

        /// <summary>
        /// Achieved and planned values come in start/end pairs; nothing here checks that a start
        /// precedes its end or that both are set.
        /// </summary>
        [JsonProperty("achieved_end_position")]
        public double? AchievedEndPosition { get; set; }

        [JsonProperty("achieved_start_position")]
        public double? AchievedStartPosition { get; set; }

        [JsonProperty("achieved_quantity")]
        public double? AchievedQuantity { get; set; }

        [JsonProperty("achieved_end_time")]
        public DateTime? AchievedEndTime { get; set; }

        [JsonProperty("achieved_start_time")]
        public DateTime? AchievedStartTime { get; set; }

        [JsonProperty("planned_end_position")]
        public double? PlannedEndPosition { get; set; }

        [JsonProperty("planned_start_position")]
        public double? PlannedStartPosition { get; set; }

        [JsonProperty("planned_quantity")]
        public double? PlannedQuantity { get; set; }

        [JsonProperty("planned_end_time")]
        public DateTime? PlannedEndTime { get; set; }

        [JsonProperty("planned_start_time")]
        public DateTime? PlannedStartTime { get; set; }

        /// <summary>
        /// Nullable doubles, so a task without coordinates keeps both null rather than 0.
        /// </summary>
        [JsonProperty("position_x")]
        public double? PositionX { get; set; }

        [JsonProperty("position_y")]
        public double? PositionY { get; set; }

        [JsonProperty("task_category_id")]
        public int? TaskCategoryId { get; set; }

        /// <summary>
        /// The nested category uses the PascalCase key TaskCategory, while department and user
        /// below use lower-case keys.
        /// </summary>
        [JsonProperty("TaskCategory")]
        public FcTasksCategoryDto TaskCategory { get; set; }

        /// <summary>
        /// The property is spelled DepartmentiD but maps to department_id; the key, not the name,
        /// fixes the JSON.
        /// </summary>
        [JsonProperty("department_id")]
        public int? DepartmentiD { get; set; }

        [JsonProperty("department")]
        public DepartmentDto Department { get; set; }

        [JsonProperty("user_id")]
        public int? UserId { get; set; }

        [JsonProperty("user")]
        public UserDto User { get; set; }

        [JsonProperty("deleted_at")]
        public DateTime? DeletedAt { get; set; }

        [JsonProperty("created_at")]
        public DateTime? CreatedAt { get; set; }

        [JsonProperty("updated_at")]
        public DateTime? UpdatedAt { get; set; }

        /// <summary>
        /// State and phase are plain nullable ints; their meanings are not defined in this class.
        /// </summary>
        [JsonProperty("state")]
        public int? State { get; set; }

        [JsonProperty("project_id")]
        public int? ProjectId { get; set; }

        [JsonProperty("num")]
        public int? Num { get; set; }

        [JsonProperty("compliant")]
        public bool? Compliant { get; set; }

        [JsonProperty("inspector_id")]
        public int? InspectorId { get; set; }

        [JsonProperty("updated_by_id")]
        public int? UpdatedById { get; set; }

        /// <summary>
        /// Client-side timestamps are kept apart from created_at and updated_at; no code here
        /// reconciles them.
        /// </summary>
        [JsonProperty("client_created_at")]
        public DateTime? ClientCreatedAt { get; set; }

        [JsonProperty("inspected_at")]
        public DateTime? InspectedAt { get; set; }

        [JsonProperty("client_updated_at")]
        public DateTime? ClientUpdatedAt { get; set; }

        /// <summary>
        /// Team and planning ids are Guids, unlike the int ids above.
        /// </summary>
        [JsonProperty("team_id")]
        public Guid? TeamId { get; set; }

        [JsonProperty("planning_id")]
        public Guid? PlanningId { get; set; }

        [JsonProperty("phase")]
        public int? Phase { get; set; }

        [JsonProperty("comment")]
        public string Comment { get; set; }

        [JsonProperty("commented_by_id")]
        public int? CommentedById { get; set; }

        [JsonProperty("commented_at")]
        public DateTime? CommentedAt { get; set; }


        /// <summary>
        /// The photo and comment fields are independent nullable values; nothing ties an author id
        /// to its timestamp.
        /// </summary>
        [JsonProperty("media_resource_id")]
        public Guid? MediaResourceId { get; set; }


        [JsonProperty("photo_taken_at")]
        public DateTime? PhotoTakenAt { get; set; }


        [JsonProperty("photo_taken_by_id")]
        public int? PhotoTakenById { get; set; }
        #endregion Properties
    }
}
