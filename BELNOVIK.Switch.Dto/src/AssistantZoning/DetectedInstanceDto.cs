/*
 * Describes one detected object using snake_case JSON keys: a class label with a confidence, a
 * bounding box made of an origin point and a size, and a contour held as nested arrays of numbers.
 */
using Newtonsoft.Json;

namespace BELNOVIK.Switch.Dto.AssistantZoning;

public class DetectedInstanceDto
{
    [JsonProperty("class_label")]
    public string ClassLabel { get; set; } = null!;

    [JsonProperty("confidence")]
    public double Confidence { get; set; }

    [JsonProperty("bounding_box")]
    public BoundingBoxDto BoundingBoxDto { get; set; } = null!;

    [JsonProperty("contour")]
    public double[][] Contour { get; set; } = null!;
}

public class BoundingBoxDto
{
    [JsonProperty("origin")]
    public OriginDto Origin { get; set; } = null!;

    [JsonProperty("size")]
    public SizeDto Size { get; set; } = null!;
}

public class OriginDto
{
    [JsonProperty("x")]
    public double X { get; set; }

    [JsonProperty("y")]
    public double Y { get; set; }
}

public class SizeDto
{
    [JsonProperty("width")]
    public double Width { get; set; }

    [JsonProperty("height")]
    public double Height { get; set; }
}
