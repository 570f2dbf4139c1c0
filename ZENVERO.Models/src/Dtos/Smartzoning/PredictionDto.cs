/*
 * Holds the array of detected instances found under detected_instances.
 */
using Newtonsoft.Json;

namespace ZENVERO.Models.Dtos.Smartzoning
{
  public class PredictionDto
  {
    [JsonProperty("detected_instances")]
    public DetectedInstanceDto[] DetectedInstances { get; set; }
  }
}
