/*
 * The plan upload fields plus a plan_id key, for creating a plan.
 */
using Newtonsoft.Json;

namespace ZENVERO.Models.Dtos.Requests
{
	public class PlanCreationDto : PlanUploadDto
	{
		[JsonProperty("plan_id")]		
		public string Id { get; set; }

	}
}
