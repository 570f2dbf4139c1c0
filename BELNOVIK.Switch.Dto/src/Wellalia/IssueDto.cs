/*
 * Maps one issue record from snake_case JSON into typed fields, nesting the full UserDto and
 * DepartmentDto beside their numeric ids. Nullable members accept JSON null. Non-nullable ones
 * such as UserId, Phase, DepartmentId, the positions and Critical throw on null and take their
 * defaults when the key is absent. No member holds logic, so nothing here ties state,
 * previous_state and the timestamps together.
 */
using System;
using Newtonsoft.Json;

namespace BELNOVIK.Switch.Dto.Wellalia
{
    public class IssueDto
    {
        [JsonProperty("created_from_id")]
        public int? CreatedFromId { get; set; }

        [JsonProperty("device_id")]
        public int? DeviceId { get; set; }

        /// <summary>
        /// Bound to "device_posted_at"; the key, not the property name, decides what is read.
        /// </summary>
        [JsonProperty("device_posted_at")]
        public DateTime? DevicePosedAt { get; set; }

        /// <summary>
        /// User and UserId are read separately, so an absent "user" key leaves User null even when
        /// UserId is set.
        /// </summary>
        [JsonProperty("user")]
        public UserDto User { get; set; }

        [JsonProperty("user_id")]
        public int UserId { get; set; }

        [JsonProperty("project_id")]
        public int ProjectId { get; set; }

        [JsonProperty("num")]
        public int Num { get; set; }

        [JsonProperty("state")]
        public string State { get; set; }

        [JsonProperty("previous_state")]
        public string PreviousState { get; set; }

        [JsonProperty("phase")]
        public int Phase { get; set; }

        [JsonProperty("posing_user_id")]
        public int PosingUserId { get; set; }

        /// <summary>
        /// Treating, closing and removing user ids are nullable, while PosingUserId is not, so only
        /// PosingUserId throws on a JSON null.
        /// </summary>
        [JsonProperty("treating_user_id")]
        public int? TreatingUserId { get; set; }

        [JsonProperty("closing_user_id")]
        public int? ClosingUserId { get; set; }

        [JsonProperty("department_id")]
        public int DepartmentId { get; set; }

        [JsonProperty("department")]
        public DepartmentDto Department { get; set; }

        [JsonProperty("localisation_id")]
        public int LocalisationId { get; set; }

        /// <summary>
        /// Positions are doubles, so an integer such as 12 in the JSON loads as 12.0.
        /// </summary>
        [JsonProperty("position_x")]
        public double PositionX { get; set; }

        [JsonProperty("position_y")]
        public double PositionY { get; set; }

        [JsonProperty("removing_user_id")]
        public int? RemovingUserId { get; set; }

        [JsonProperty("kind")]
        public int? Kind { get; set; }

        [JsonProperty("critical")]
        public bool Critical { get; set; }

        /// <summary>
        /// Min and max are independent nullables; nothing here checks that min is at most max.
        /// </summary>
        [JsonProperty("target_value_min")]
        public double? TargetValueMin { get; set; }

        [JsonProperty("target_value_max")]
        public double? TargetValueMax { get; set; }

        [JsonProperty("uuid")]
        public Guid Uuid { get; set; }

        /// <summary>
        /// This key is PascalCase, unlike its neighbours; Newtonsoft also tries a case-insensitive
        /// match when reading.
        /// </summary>
        [JsonProperty("LocalisationString")]
        public string LocalisationString { get; set; }

        [JsonProperty("id")]
        public int Id { get; set; }

        [JsonProperty("closed_at")]
        public DateTime? ClosedAt { get; set; }

        [JsonProperty("closing_time")]
        public double? ClosingTime { get; set; }

        [JsonProperty("created_at")]
        public DateTime? CreatedAt { get; set; }

        [JsonProperty("deleted_at")]
        public DateTime? DeletedAt { get; set; }

        [JsonProperty("example_name")]
        public string ExampleName { get; set; }

        /// <summary>
        /// ExampleUuid is a non-nullable Guid, so a JSON null throws, as does a string that does
        /// not parse as a Guid.
        /// </summary>
        [JsonProperty("example_uuid")]
        public Guid ExampleUuid { get; set; }

        [JsonProperty("limit_fixed_date")]
        public DateTime? LimitFixedDate { get; set; }

        [JsonProperty("limit_solved_date")]
        public DateTime? LimitSolvedDate { get; set; }

        [JsonProperty("posed_at")]
        public DateTime? PosedAt { get; set; }

        [JsonProperty("removal_time")]
        public double? RemovalTime { get; set; }

        [JsonProperty("removed_at")]
        public DateTime? RemovedAt { get; set; }

        [JsonProperty("treated_at")]
        public DateTime? TreatedAt { get; set; }

        [JsonProperty("treatment_time")]
        public double? TreatmentTime { get; set; }

        [JsonProperty("updated_at")]
        public DateTime? UpdatedAt { get; set; }
    }
}
