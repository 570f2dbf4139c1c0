/*
 * One detection result: a class label and a contour as a jagged array of doubles whose inner
 * lengths are not checked here.
 */
using Newtonsoft.Json;

namespace ZENVERO.Models.Dtos.Smartzoning
{
  public class DetectedInstanceDto
  {
    [JsonProperty("class_label")]
    public string ClassLabel { get; set; }

    [JsonProperty("contour")]
    public double[][] Contour { get; set; }

  }
}
