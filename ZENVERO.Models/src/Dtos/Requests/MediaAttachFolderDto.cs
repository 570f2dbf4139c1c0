/*
 * Like FolderAttachDto, but adds a second MediaAttachDto under thumbnail.
 */
using Newtonsoft.Json;

namespace ZENVERO.Models.Dtos.Requests
{

	public class MediaAttachFolderDto
	{
		[JsonProperty("media_resource")]
		public MediaAttachDto MediaResource { get; set; }

		[JsonProperty("thumbnail")]
		public MediaAttachDto ThumbnailResource { get; set; }
	}
}
