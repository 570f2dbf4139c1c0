/*
 * Zone attributes held in nested sorted dictionaries, so keys at both levels serialize in sorted
 * order, plus a list of Xrefs.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace BELNOVIK.Switch.Dto.Export
{
    public class ZoneInfoDto
    {
        [JsonProperty("attributes")]
        public SortedDictionary<string, SortedDictionary<string, string>> Attributes { get; set; }

        [JsonProperty("Xrefs")] public List<string> Xrefs { get; set; }
    }
}
