/*
 * A plan that extends LocalisationDto with a parent folder, QR code text, plan type, parent plan
 * and revision links, an active-revision flag, a model file id, converted media with its state,
 * and a source string.
 */
using Newtonsoft.Json;

namespace ZENVERO.Models.Dtos
{
    public class PlanDto : LocalisationDto
    {
        /// <summary>
        /// The parent folder key here is folder_id, while FolderDto reads parent_folder_id.
        /// </summary>
        [JsonProperty("folder_id")]
        public string ParentId { get; set; }

        [JsonProperty("qr_code_string")]
        public string QrCode { get; set; }


        [JsonProperty("plan_type")]
        public string PlanType { get; set; }

        /// <summary>
        /// Parent plan and parent revision are separate links, so a revision can point at both.
        /// </summary>
        [JsonProperty("parent_plan_id")]
        public string ParentPlanId { get; set; }

        [JsonProperty("parent_revision_id")]
        public string ParentRevisionId { get; set; }

        [JsonProperty("revision")]
        public string Revision { get; set; }

        /// <summary>
        /// A plain bool, so a missing key reads as false and the plan is treated as not active.
        /// </summary>
        [JsonProperty("active_revision")]
        public bool ActiveRevision { get; set; }

        [JsonProperty("bim_file_id")]
        public string BimFileId { get; set; }

        /// <summary>
        /// The converted media and the conversion state arrive separately. The state is a free
        /// string, not an enum.
        /// </summary>
        [JsonProperty("conversion_media_resource")]
        public MediaResourceDto ConversionMediaResource { get; set; }

        [JsonProperty("conversion_state")]
        public string ConversionState { get; set; }

        [JsonProperty("source")]
        public string Source { get; set; }
    }
}
