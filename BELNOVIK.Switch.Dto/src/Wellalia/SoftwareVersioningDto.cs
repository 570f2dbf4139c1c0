/*
 * Holds a software name and its version, both kept as unparsed strings.
 */
using Newtonsoft.Json;
using System;

namespace BELNOVIK.Switch.Dto.Wellalia
{
    public class SoftwareVersioningDto
    {
        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("version")]
        public string Version { get; set; }
    }
}
