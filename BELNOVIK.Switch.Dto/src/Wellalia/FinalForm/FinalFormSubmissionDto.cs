/*
 * One filled-in form: its creator, its field values, the template and project it belongs to, an
 * optional localisation id and X/Y position, status and state, lock data, and both client-side and
 * server-side timestamps.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace BELNOVIK.Switch.Dto.Wellalia.FinalForm
{
    public class FinalFormSubmissionDto
    {
        /// <summary>
        /// Client timestamps are not nullable, so an absent key yields DateTime.MinValue rather
        /// than null.
        /// </summary>
        [JsonProperty("ClientCreatedAt")] public DateTime ClientCreatedAt { get; set; }

        [JsonProperty("ClientUpdatedAt")] public DateTime ClientUpdatedAt { get; set; }

        [JsonProperty("CompliantAt")] public DateTime? CompliantAt { get; set; }

        [JsonProperty("CreatedAt")] public DateTime CreatedAt { get; set; }

        [JsonProperty("CreatedBy")] public UserDto CreatedBy { get; set; }


        /// <summary>
        /// CustomAttributes is a raw string here, unlike the nested object used on
        /// FinalFormFieldDto.
        /// </summary>
        [JsonProperty("CustomAttributes")] public string CustomAttributes { get; set; }

        [JsonProperty("DeletedAt")] public DateTime? DeletedAt { get; set; }

        [JsonProperty("FinalFormFieldValues")] public List<FinalFormFieldValueDto> FinalFormFieldValues { get; set; }


        [JsonProperty("FinalFormTemplateId")] public int? FinalFormTemplateId { get; set; }

        [JsonProperty("Id")] public int Id { get; set; }

        [JsonProperty("LastStatus")] public string LastStatus { get; set; }

        [JsonProperty("LocalisationId")] public int? LocalisationId { get; set; }

        [JsonProperty("Num")] public int Num { get; set; }


        [JsonProperty("PositionX")] public double? PositionX { get; set; }

        [JsonProperty("PositionY")] public double? PositionY { get; set; }


        [JsonProperty("ProjectId")] public int? ProjectId { get; set; }

        [JsonProperty("State")] public int? State { get; set; }


        [JsonProperty("UpdatedAt")] public DateTime UpdatedAt { get; set; }


        /// <summary>
        /// UpdatedById is a plain int while CreatedBy nests a full UserDto.
        /// </summary>
        [JsonProperty("UpdatedById")] public int UpdatedById { get; set; }

        [JsonProperty("Uuid")] public Guid Uuid { get; set; }

        /// <summary>
        /// Only these two keys are lowercase, locked and locked_at; every other key keeps Pascal
        /// case.
        /// </summary>
        [JsonProperty("locked")] public bool? Locked { get; set; }

        [JsonProperty("locked_at")] public DateTime? LockedAt { get; set; }
    }
}
