/*
 * A zone record from a zoning JSON document. Its PascalCase keys match the member names, and its
 * int ids reference elements by number.
 */
using Newtonsoft.Json;

namespace ZENVERO.Models.Models.Revit
{
    public class FcZoneDto
    {
        /// <summary>
        /// These int ids point to drawing elements. A missing key reads as 0.
        /// </summary>
        [JsonProperty("FilledRegionId")]
        public int FilledRegionId { get; set; }

        [JsonProperty("Id")]
        public System.Guid Id { get; set; }

        [JsonProperty("Name")]
        public string Name { get; set; }

        [JsonProperty("SectorFilledRegionId")]
        public int SectorFilledRegionId { get; set; }

        [JsonProperty("ShortName")]
        public string ShortName { get; set; }

        /// <summary>
        /// A plain bool, so ShortName is inactive unless the key says true.
        /// </summary>
        [JsonProperty("ShortNameActivated")]
        public bool ShortNameActivated { get; set; }

        [JsonProperty("TextNoteId")]
        public int TextNoteId { get; set; }

        /// <summary>
        /// A raw int rather than an enum, so any number is accepted without a check.
        /// </summary>
        [JsonProperty("Type")]
        public int Type { get; set; }

        [JsonProperty("ViewId")]
        public int ViewId { get; set; }
    }
}
