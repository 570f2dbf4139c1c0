/*
 * Document creation payload: the upload fields inherited from DocumentUploadDto plus an id, a
 * client creation time and an FcDocumentType.
 */
using ZENVERO.Models.Models.Enums;
using Newtonsoft.Json;

namespace ZENVERO.Models.Dtos.Requests
{
  public class DocumentCreationDto : DocumentUploadDto
  {
    [JsonProperty("id")]
    public string Id { get; set; }

    [JsonProperty("type")]
    public FcDocumentType Type { get; set; }

    [JsonProperty("client_created_at")]
    public string ClientCreatedAt { get; set; }
  }
}
