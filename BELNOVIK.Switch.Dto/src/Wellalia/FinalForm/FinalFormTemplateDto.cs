/*
 * A form template with its category, its sections and their field definitions, optional image
 * data, kind, project and family ids, a restriction flag for other groups, a submission count and
 * timestamps.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace BELNOVIK.Switch.Dto.Wellalia.FinalForm
{
    public class FinalFormTemplateDto
    {
        [JsonProperty("CreatedAt")] public DateTime CreatedAt { get; set; }


        [JsonProperty("DeletedAt")] public DateTime? DeletedAt { get; set; }


        /// <summary>
        /// Most number and flag fields are nullable; Id is the only plain int and becomes 0 when
        /// absent.
        /// </summary>
        [JsonProperty("FamilyId")] public int? FamilyId { get; set; }

        [JsonProperty("FinalFormCategory")] public FinalFormCategoryDto FinalFormCategory { get; set; }

        /// <summary>
        /// Sections nest FinalFormSectionDto, which in turn nests FinalFormFieldDto, so one
        /// deserialization builds the whole template tree.
        /// </summary>
        [JsonProperty("FinalFormSections")] public List<FinalFormSectionDto> FinalFormSections { get; set; }

        [JsonProperty("Id")] public int Id { get; set; }

        [JsonProperty("Image")] public string Image { get; set; }

        [JsonProperty("ImageFileMd5")] public string ImageFileMd5 { get; set; }

        [JsonProperty("ImageFileSize")] public int? ImageFileSize { get; set; }

        [JsonProperty("Kind")] public int? Kind { get; set; }


        [JsonProperty("Name")] public string Name { get; set; }


        [JsonProperty("ProjectId")] public int? ProjectId { get; set; }


        [JsonProperty("RestrictedForOtherGroups")]
        public bool? RestrictedForOtherGroups { get; set; }

        [JsonProperty("SubmissionsCount")] public int? SubmissionsCount { get; set; }


        [JsonProperty("UpdatedAt")] public DateTime UpdatedAt { get; set; }

        [JsonProperty("Uuid")] public Guid Uuid { get; set; }
    }
}
