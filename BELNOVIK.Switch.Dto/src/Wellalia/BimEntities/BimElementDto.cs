/*
 * JSON shape for a BIM element with category, family and type names, a numeric category type,
 * integer and Guid identifiers, a project id, timestamps and its BIM entities.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace BELNOVIK.Switch.Dto.Wellalia.BimEntities
{
    public class BimElementDto
    {
        /// <summary>
        /// Has no JsonProperty attribute, so under default naming its key is the property name
        /// BimEntities.
        /// </summary>
        public List<BimEntityDto> BimEntities { get; set; }

        [JsonProperty("CreatedAt")] public DateTime CreatedAt { get; set; }

        /// <summary>
        /// DeletedAt and DeviceCreatedAt are nullable and stay null when absent, while CreatedAt
        /// and UpdatedAt default to DateTime.MinValue.
        /// </summary>
        [JsonProperty("DeletedAt")] public DateTime? DeletedAt { get; set; }


        [JsonProperty("DeviceCreatedAt")] public DateTime? DeviceCreatedAt { get; set; }

        [JsonProperty("ElementCategoryName")] public string ElementCategoryName { get; set; }


        [JsonProperty("ElementCategoryType")] public int ElementCategoryType { get; set; }

        [JsonProperty("ElementFamilyName")] public string ElementFamilyName { get; set; }

        [JsonProperty("ElementTypeName")] public string ElementTypeName { get; set; }

        [JsonProperty("ElementUuid")] public Guid ElementUuid { get; set; }

        [JsonProperty("Id")] public int Id { get; set; }

        [JsonProperty("ProjectId")] public int ProjectId { get; set; }


        [JsonProperty("UpdatedAt")] public DateTime UpdatedAt { get; set; }

        [JsonProperty("Uuid")] public Guid Uuid { get; set; }
    }
}
