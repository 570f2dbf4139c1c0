/*
 * Sector DTO from the Revit exchange, with integer Revit element IDs, an optional staircase, and
 * zones.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace ZENVERO.Models.Models.Revit
{
    public class FcSectorDto
    {

        /// <summary>
        /// The integer IDs refer to Revit elements, while Id is this model's own Guid.
        /// </summary>
        [JsonProperty("FilledRegionId")] public int FilledRegionId { get; set; }

        [JsonProperty("Id")] public Guid Id { get; set; }

        [JsonProperty("Name")] public string Name { get; set; }

        /// <summary>
        /// Nullable, so a sector may have no staircase.
        /// </summary>
        [JsonProperty("StaircaseId")] public Guid? StaircaseId { get; set; }

        [JsonProperty("TextNoteTypeId")] public int TextNoteTypeId { get; set; }

        [JsonProperty("ViewId")] public int ViewId { get; set; }

        [JsonProperty("Zones")] public List<FcZoneDto> Zones { get; set; }

    }
}
