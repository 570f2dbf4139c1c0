/*
 * An update body for a plan, covering name, folder, parent plan, metadata, QR code, type,
 * positions, order, new media and thumbnail. With default settings every null property is still
 * written as JSON null.
 */
using Newtonsoft.Json;

namespace ZENVERO.Models.Dtos
{
    public class PlanUpdateDto
    {
        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("folder_id")]
        public string ParentId { get; set; }

        [JsonProperty("parent_plan_id")]
        public string ParentPlanId { get; set; }

        [JsonProperty("metadata")]
        public string Metadata { get; set; }

        [JsonProperty("qr_code_string")]
        public string QrCodeString { get; set; }

        [JsonProperty("plan_type")]
        public string PlanType { get; set; }

        /// <summary>
        /// Positions are longs here, but LocalisationDto reads them as ints. A value above
        /// 2147483647 sent here would not fit when read back.
        /// </summary>
        [JsonProperty("start_position")]
        public long? StartPosition { get; set; }
        [JsonProperty("end_position")]
        public long? EndPosition { get; set; }

        /// <summary>
        /// New media is sent inline through MediaResourceRequest, not by reference to an existing
        /// MediaResourceDto.
        /// </summary>
        [JsonProperty("media_resource")]
        public MediaResourceRequest MediaResourceRequest { get; set; }

        [JsonProperty("thumbnail")]
        public ThumbnailRequest ThumbnailRequest { get; set; }

        /// <summary>
        /// A nullable decimal, so the order can be left null.
        /// </summary>
        [JsonProperty("order")]
        public decimal? Order { get; set; }
    }
}
