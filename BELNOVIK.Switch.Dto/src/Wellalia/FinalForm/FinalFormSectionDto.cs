/*
 * A named form section with header and footer text, an optional position, timestamps and the
 * FinalFormFieldDto definitions it contains.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace BELNOVIK.Switch.Dto.Wellalia.FinalForm
{
    public class FinalFormSectionDto
    {
        [JsonProperty("CreatedAt")] public DateTime CreatedAt { get; set; }


        [JsonProperty("DeletedAt")] public DateTime? DeletedAt { get; set; }

        /// <summary>
        /// Fields are nested in full; a section without this key deserializes with a null list, not
        /// an empty one.
        /// </summary>
        [JsonProperty("FinalFormFields")] public List<FinalFormFieldDto> FinalFormFields { get; set; }

        [JsonProperty("Footer")] public string Footer { get; set; }

        [JsonProperty("Header")] public string Header { get; set; }

        [JsonProperty("Id")] public int Id { get; set; }

        [JsonProperty("Name")] public string Name { get; set; }

        [JsonProperty("Position")] public int? Position { get; set; }


        [JsonProperty("UpdatedAt")] public DateTime UpdatedAt { get; set; }

        [JsonProperty("Uuid")] public Guid Uuid { get; set; }
    }
}
