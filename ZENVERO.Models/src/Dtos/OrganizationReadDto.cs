/*
 * A list of organisations together with a count.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace ZENVERO.Models.Dtos
{
    public class OrganizationReadDto
    {
        [JsonProperty("organizations")]
        public IEnumerable<OrganizationDto> Organizations { get; set; }

        /// <summary>
        /// An int, so a missing count reads as 0.
        /// </summary>
        [JsonProperty("count")]
        public int Count { get; set; }
    }
}
