/*
 * Reference to a media resource by id, with a label and a root resource id; nested inside the
 * attach, upload and plan payloads.
 */
using Newtonsoft.Json;

namespace ZENVERO.Models.Dtos.Requests
{
  public class MediaAttachDto
  {
    [JsonProperty("media_resource_id")]
    public string Id { get; set; }
    
    [JsonProperty("media_resource_label")]
    public string Label { get; set; }
    
    [JsonProperty("root_media_resource_id")]
    public string RootId { get; set; }
  }
}
