/*
 * Root DTO of the Revit exchange, with language, name, zonings and a renovation flag.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace ZENVERO.Models.Models.Revit
{
    public class FcProjectDto
    {
        [JsonProperty("Language")] public int Language { get; set; }

        [JsonProperty("Name")] public string Name { get; set; }

        [JsonProperty("Zonings")] public List<FcZoningDto> Zonings { get; set; }

        /// <summary>
        /// Maps the snake_case JSON key onto the Pascal-case property.
        /// </summary>
        [JsonProperty("is_occupied_site_renovation")] public bool IsOccupiedSiteRenovation { get; set; }
    }
}
