/*
 * Attaches one media resource, nested under the media_resource key.
 */
using Newtonsoft.Json;

namespace ZENVERO.Models.Dtos.Requests
{
  public class FolderAttachDto
  {
    [JsonProperty("media_resource")]
    public MediaAttachDto MediaResource { get; set; }
  }
}
