/*
 * An observation on a plan: name and description, legacy id, status and priority, x/y and
 * geographic position, assignee and company, due date, ordered media resources, optional links to
 * a common observation, trade, module and phase, and audit fields.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace ZENVERO.Models.Dtos
{
    public class ObservationDto
    {
        /// <summary>
        /// Id and PlanId are strings here, while FormInstanceDto uses Guids for the same roles.
        /// </summary>
        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("plan_id")]
        public string PlanId { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("description")]
        public string Description { get; set; }

        [JsonProperty("legacy_id")]
        public string LegacyId { get; set; }

        /// <summary>
        /// Status and priority are nullable Guids and stay null when they are not set.
        /// </summary>
        [JsonProperty("status_id")]
        public Guid? StatusId { get; set; }

        [JsonProperty("priority_id")]
        public Guid? PriorityId { get; set; }

        /// <summary>
        /// Each coordinate is nullable on its own, so a plan point and a geographic point are both
        /// optional.
        /// </summary>
        [JsonProperty("position_x")]
        public double? PositionX { get; set; }

        [JsonProperty("position_y")]
        public double? PositionY { get; set; }

        [JsonProperty("longitude")]
        public double? Longitude { get; set; }

        [JsonProperty("latitude")]
        public double? Latitude { get; set; }

        /// <summary>
        /// The assignee key here is assignee_to, while FormInstanceDto reads assignee_id.
        /// </summary>
        [JsonProperty("assignee_to")]
        public string AssignedToId { get; set; }

        [JsonProperty("assigned_company_id")]
        public string AssignedToCompanyId { get; set; }

        [JsonProperty("due_date")]
        public DateTime? DueDate { get; set; }

        /// <summary>
        /// Each entry carries its own position for ordering. The list is null when the key is
        /// missing.
        /// </summary>
        [JsonProperty("observation_media_resources")]
        public List<ObservationMediaResourceDto> MediaResources { get; set; }

        [JsonProperty("created_by")]
        public string CreatedById { get; set; }

        [JsonProperty("created_at")]
        public DateTime? CreatedAt { get; set; }

        [JsonProperty("updated_by")]
        public string UpdatedById { get; set; }

        [JsonProperty("updated_at")]
        public DateTime? UpdateAt { get; set; }

        [JsonProperty("enabled")]
        public bool Enabled { get; set; }

        /// <summary>
        /// Client times are nullable here, unlike the non-nullable ones in FormInstanceDto, so a
        /// missing value stays null instead of becoming default(DateTime).
        /// </summary>
        [JsonProperty("client_created_at")]
        public DateTime? ClientCreatedAt { get; set; }

        [JsonProperty("client_updated_at")]
        public DateTime? ClientUpdatedAt { get; set; }

        /// <summary>
        /// A link to a library entry, as in CommonObservationDto. Null means the observation is not
        /// tied to one.
        /// </summary>
        [JsonProperty("common_observation_id")]
        public Guid? CommonObservationId { get; set; }

        [JsonProperty("trade_id")]
        public Guid? TradeId { get; set; }

        [JsonProperty("module_id")]
        public Guid? ModuleId { get; set; }

        [JsonProperty("phase_id")]
        public Guid? PhaseId { get; set; }
    }
}
