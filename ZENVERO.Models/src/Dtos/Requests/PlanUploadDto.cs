/*
 * Plan payload: main media and thumbnail references, name, ordering, folder, metadata, QR code
 * string, plan type and BIM file id.
 */
using Newtonsoft.Json;

namespace ZENVERO.Models.Dtos.Requests
{
	public class PlanUploadDto
	{
		[JsonProperty("media_resource")]
		public MediaAttachDto MediaResource { get; set; }

		[JsonProperty("thumbnail")]
		public MediaAttachDto ThumbNail { get; set; }
		
		[JsonProperty("name")]
		public string Name { get; set; }
		
		/// <summary>
		/// A nullable decimal, so an order missing from the JSON stays null rather than becoming 0.
		/// </summary>
		[JsonProperty("order")]
		public decimal? Order { get; set; }
		
		[JsonProperty("folder_id")]
		public string FolderId { get; set; }
		
		/// <summary>
		/// A plain string; structured metadata has to be encoded as text before it is set.
		/// </summary>
		[JsonProperty("metadata")]
		public string MetaData { get; set; }
		
		[JsonProperty("qr_code_string")]
		public string QrCode { get; set; }
		
		[JsonProperty("plan_type")]
		public string PlanType { get; set; }
		
		[JsonProperty("bim_file_id")]
		public string BimFileId { get; set; }
	}
}
