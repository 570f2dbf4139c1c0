/*
 * The root of a zoning JSON document: a list of levels under the Levels key. The list stays null
 * when the key is missing.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace ZENVERO.Models.Models.Revit
{
    public class FcZoningDto
    {
        [JsonProperty("Levels")]
        public List<FcLevelDto> Levels { get; set; }
    }
}
