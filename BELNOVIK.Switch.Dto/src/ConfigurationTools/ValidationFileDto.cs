/*
 * Plain JSON shape with five string fields, each serialized under a key identical to its property
 * name; missing keys leave the property null.
 */
using Newtonsoft.Json;

namespace BELNOVIK.Switch.Dto.ConfigurationTools
{
    public class ValidationFileDto
    {
        [JsonProperty("Language")] public string Language { get; set; }

        [JsonProperty("Name")] public string Name { get; set; }

        [JsonProperty("Reference")] public string Reference { get; set; }

        [JsonProperty("S3Input")] public string S3Input { get; set; }

        [JsonProperty("S3Output")] public string S3Output { get; set; }
    }
}
