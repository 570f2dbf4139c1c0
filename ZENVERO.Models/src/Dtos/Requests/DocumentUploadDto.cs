/*
 * Upload payload for a document: the attached media under media_resource, a name, a parent id and
 * a client update time, every field but Source being a string.
 */
using Newtonsoft.Json;

namespace ZENVERO.Models.Dtos.Requests
{
  public class DocumentUploadDto
  {
    [JsonProperty("media_resource")]
    public MediaAttachDto Source { get; set; }
    
    [JsonProperty("name")]
    public string Name { get; set; }
    
    [JsonProperty("parent_id")]
    public string ParentId { get; set; }
    
    [JsonProperty("client_updated_at")]
    public string ClientUpdatedAt { get; set; }
  }
}
