/*
 * Maps the JSON array detected_instances to DetectedInstanceDto items; a missing key leaves it
 * null.
 */
using Newtonsoft.Json;

namespace BELNOVIK.Switch.Dto.AssistantZoning
{
    public class PredictionDto
    {
        [JsonProperty("detected_instances")] public DetectedInstanceDto[] DetectedInstancesDto { get; set; }
    }
}
