/*
 * One form instance: the form it belongs to, status, assignee and company, priority, due date,
 * plan and x/y position, geographic coordinates, module, phase and audit fields. Client-side and
 * server-side times are kept separately.
 */
using Newtonsoft.Json;
using System;

namespace ZENVERO.Models.Dtos
{
    public class FormInstanceDto
    {
        [JsonProperty("id")]
        public Guid Id { get; set; }

        [JsonProperty("form_id")]
        public Guid FormId { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        /// <summary>
        /// The num key carries a string identifier held beside the Guid Id.
        /// </summary>
        [JsonProperty("num")]
        public string LegacyId { get; set; }

        [JsonProperty("status_id")]
        public Guid? StatusId { get; set; }

        /// <summary>
        /// Assignee and company ids are strings, unlike the Guid ids here, so their format is not
        /// checked on read.
        /// </summary>
        [JsonProperty("assignee_id")]
        public string AssigneeId { get; set; }

        [JsonProperty("assigned_company_id")]
        public string AssignedToCompanyId { get; set; }

        [JsonProperty("priority_id")]
        public Guid? PriorityId { get; set; }

        [JsonProperty("due_date")]
        public DateTime? DueDate { get; set; }

        /// <summary>
        /// Plan, x/y and longitude/latitude are each nullable. An instance can carry a plan point,
        /// a geographic point, both or neither.
        /// </summary>
        [JsonProperty("plan_id")]
        public Guid? PlanId { get; set; }

        [JsonProperty("position_x")]
        public double? PositionX { get; set; }

        [JsonProperty("position_y")]
        public double? PositionY { get; set; }

        [JsonProperty("longitude")]
        public double? Longitude { get; set; }

        [JsonProperty("latitude")]
        public double? Latitude { get; set; }

        [JsonProperty("enabled")]
        public bool Enabled { get; set; }

        /// <summary>
        /// A non-nullable DateTime. A missing key leaves default(DateTime), and a JSON null makes
        /// Newtonsoft throw.
        /// </summary>
        [JsonProperty("client_create_at")]
        public DateTime ClientCreatedAt { get; set; }

        [JsonProperty("client_update_at")]
        public DateTime ClientUpdatedAt { get; set; }

        [JsonProperty("created_by")]
        public string CreatedById { get; set; }

        /// <summary>
        /// Server times are nullable, so they stay null when the key is absent or null.
        /// </summary>
        [JsonProperty("created_at")]
        public DateTime? CreatedAt { get; set; }

        [JsonProperty("updated_by")]
        public string UpdatedById { get; set; }

        [JsonProperty("updated_at")]
        public DateTime? UpdateAt { get; set; }

        [JsonProperty("module_id")]
        public Guid? ModuleId { get; set; }

        [JsonProperty("phase_id")]
        public Guid? PhaseId { get; set; }
    }
}
