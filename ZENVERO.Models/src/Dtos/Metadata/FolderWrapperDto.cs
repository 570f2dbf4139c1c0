/*
 * Envelope whose only key, folder, holds a FolderMetadataDto.
 */
using Newtonsoft.Json;

namespace ZENVERO.Models.Dtos.Metadata
{
    public class FolderWrapperDto
    {
        [JsonProperty("folder")]
        public FolderMetadataDto Folder { get; set; }
    }
}
