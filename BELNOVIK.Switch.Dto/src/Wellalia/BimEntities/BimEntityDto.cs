/*
 * BIM entity record with integer and Guid ids, an ElementableId and ElementableType pair, and
 * timestamps; only DeletedAt is nullable, so a missing CreatedAt or UpdatedAt becomes
 * DateTime.MinValue.
 */
using System;
using Newtonsoft.Json;

namespace BELNOVIK.Switch.Dto.Wellalia.BimEntities
{
    public class BimEntityDto
    {
        [JsonProperty("CreatedAt")] public DateTime CreatedAt { get; set; }

        [JsonProperty("DeletedAt")] public DateTime? DeletedAt { get; set; }

        [JsonProperty("ElementableId")] public int ElementableId { get; set; }

        [JsonProperty("ElementableType")] public string ElementableType { get; set; }

        [JsonProperty("Id")] public int Id { get; set; }


        [JsonProperty("UpdatedAt")] public DateTime UpdatedAt { get; set; }

        [JsonProperty("Uuid")] public Guid Uuid { get; set; }
    }
}
