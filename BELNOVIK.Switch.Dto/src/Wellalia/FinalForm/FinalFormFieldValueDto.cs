/*
 * One stored value for a form field, linked to its field definition through FinalFormFieldId, with
 * the user who entered it, a last status string, optional image data and timestamps.
 */
using System;
using Newtonsoft.Json;

namespace BELNOVIK.Switch.Dto.Wellalia.FinalForm
{
    public class FinalFormFieldValueDto
    {
        [JsonProperty("CreatedAt")] public DateTime CreatedAt { get; set; }


        [JsonProperty("DeletedAt")] public DateTime? DeletedAt { get; set; }

        [JsonProperty("FinalFormFieldId")] public int FinalFormFieldId { get; set; }

        [JsonProperty("Id")] public int Id { get; set; }

        [JsonProperty("Image")] public string Image { get; set; }

        [JsonProperty("ImageFileMd5")] public string ImageFileMd5 { get; set; }

        [JsonProperty("ImageFileSize")] public int? ImageFileSize { get; set; }

        /// <summary>
        /// LastStatus is a plain string, not an enum, so any status text is accepted.
        /// </summary>
        [JsonProperty("LastStatus")] public string LastStatus { get; set; }

        [JsonProperty("PresignedUrl")] public string PresignedUrl { get; set; }

        [JsonProperty("ThumbnailPresignedUrl")]
        public string ThumbnailPresignedUrl { get; set; }


        [JsonProperty("UpdatedAt")] public DateTime UpdatedAt { get; set; }

        /// <summary>
        /// Nests a full UserDto rather than a user id.
        /// </summary>
        [JsonProperty("User")] public UserDto User { get; set; }

        [JsonProperty("Uuid")] public Guid Uuid { get; set; }


        [JsonProperty("Value")] public string Value { get; set; }
    }
}
