/*
 * Software details; key casing is mixed, with name and version lowercase while SoftwareLanguage
 * and SoftwareVersion keep Pascal case.
 */
using Newtonsoft.Json;

namespace BELNOVIK.Switch.Dto.Export
{
    public class SoftwareDto
    {
        [JsonProperty("name")] public string Name { get; set; }

        [JsonProperty("version")] public string Version { get; set; }

        [JsonProperty("SoftwareLanguage")] public string SoftwareLanguage { get; set; }

        [JsonProperty("SoftwareVersion")] public string SoftwareVersion { get; set; }
    }
}
