/*
 * Holds a single string, serialized under the JSON key S3Input.
 */
using Newtonsoft.Json;

namespace BELNOVIK.Switch.Dto.AssistantZoning
{
    public class PredictDto
    {
        [JsonProperty("S3Input")] public string S3Input { get; set; }
    }
}
