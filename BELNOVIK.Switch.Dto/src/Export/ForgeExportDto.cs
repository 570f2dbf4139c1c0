/*
 * Export envelope combining one blueprint's metadata, a view, worksheet metadata and zoning
 * settings, plus a list of blueprint metadata; each nested DTO serializes through its own
 * attributes.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace BELNOVIK.Switch.Dto.Export
{
    public class ForgeExportDto
    {
        [JsonProperty("BlueprintMetadata")] public BlueprintMetadataDto BlueprintMetadata { get; set; }


        [JsonProperty("View")] public ViewDto View { get; set; }


        [JsonProperty("WorksheetMetadata")] public WorksheetMetadataDto WorksheetMetadata { get; set; }

        [JsonProperty("Zoning")] public ZoningDto Zoning { get; set; }


        [JsonProperty("BlueprintsMetadata")] public List<BlueprintMetadataDto> BlueprintsMetadata { get; set; }
    }
}
