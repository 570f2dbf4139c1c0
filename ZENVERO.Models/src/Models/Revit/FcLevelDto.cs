/*
 * Level DTO from the Revit exchange, keyed by Guid and holding an integer level ID, a name and its
 * sectors.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace ZENVERO.Models.Models.Revit
{
    public class FcLevelDto
    {
        /// <summary>
        /// Each JsonProperty name matches its property name, so renaming a property in C# leaves
        /// the JSON key unchanged.
        /// </summary>
        [JsonProperty("Id")] public Guid Id { get; set; }

        [JsonProperty("LevelId")] public int LevelId { get; set; }

        [JsonProperty("Name")] public string Name { get; set; }

        [JsonProperty("Sectors")] public List<FcSectorDto> Sectors { get; set; }
    }
}
