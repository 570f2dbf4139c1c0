/*
 * Request body carrying an identifier and a presigned image URL under PascalCase JSON keys.
 */
using System;
using Newtonsoft.Json;

namespace BELNOVIK.Switch.Dto.AssistantZoning;

public class PredictRequestDto
{
    [JsonProperty("Guid")]
    public Guid Guid { get; set; }

    [JsonProperty("ImagePresignedUrl")]
    public string ImagePresignedUrl { get; set; }
}
