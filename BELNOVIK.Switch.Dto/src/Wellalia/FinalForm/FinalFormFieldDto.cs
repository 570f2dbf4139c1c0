/*
 * Definition of one form field: label, name, placeholder, default value, type, validation rules,
 * optional image data with presigned links, position and timestamps.
 */
using System;
using Newtonsoft.Json;

namespace BELNOVIK.Switch.Dto.Wellalia.FinalForm
{
    public class FinalFormFieldDto
    {
        [JsonProperty("CreatedAt")] public DateTime CreatedAt { get; set; }


        /// <summary>
        /// Custom attributes arrive as a nested FinalFormFieldCustomAttributesDto object, while
        /// ValidationRules below stays a raw string.
        /// </summary>
        [JsonProperty("CustomAttributes")] public FinalFormFieldCustomAttributesDto CustomAttributes { get; set; }

        [JsonProperty("DefaultValue")] public string DefaultValue { get; set; }

        [JsonProperty("DeletedAt")] public DateTime? DeletedAt { get; set; }

        /// <summary>
        /// Enable, ImageFileSize and Position are nullable, so a missing or null value stays
        /// distinct from false or 0.
        /// </summary>
        [JsonProperty("Enable")] public bool? Enable { get; set; }

        [JsonProperty("Id")] public int Id { get; set; }

        [JsonProperty("Image")] public string Image { get; set; }

        [JsonProperty("ImageFileMd5")] public string ImageFileMd5 { get; set; }

        [JsonProperty("ImageFileSize")] public int? ImageFileSize { get; set; }

        [JsonProperty("Label")] public string Label { get; set; }


        [JsonProperty("Name")] public string Name { get; set; }

        [JsonProperty("PlaceHolder")] public string PlaceHolder { get; set; }

        [JsonProperty("Position")] public int? Position { get; set; }

        [JsonProperty("PresignedUrl")] public string PresignedUrl { get; set; }

        [JsonProperty("ThumbnailPresignedUrl")]
        public string ThumbnailPresignedUrl { get; set; }

        /// <summary>
        /// Deserialized into FinalFormFieldTypeDto, so the JSON this key accepts depends on that
        /// type's own shape.
        /// </summary>
        [JsonProperty("Type")] public FinalFormFieldTypeDto Type { get; set; }

        [JsonProperty("UpdatedAt")] public DateTime UpdatedAt { get; set; }

        [JsonProperty("Uuid")] public Guid Uuid { get; set; }

        [JsonProperty("ValidationRules")] public string ValidationRules { get; set; }
    }
}
