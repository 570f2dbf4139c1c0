/*
 * Comment record with its author, issue, image metadata, deadlines and workflow fields, read from
 * snake_case keys. Two PascalCase presigned-URL keys for the image are also included.
 */
using Newtonsoft.Json;
using System;

namespace BELNOVIK.Switch.Dto.Wellalia
{
    public class CommentsDto
    {
        #region Properties

        /// <summary>
        /// Id, UserId and IssueId are non-nullable ints: an absent key yields 0, and an explicit
        /// JSON null makes Newtonsoft.Json throw.
        /// </summary>
        [JsonProperty("id")]
        public int Id { get; set; }

        [JsonProperty("user_id")]
        public int UserId { get; set; }

        [JsonProperty("issue_id")]
        public int IssueId { get; set; }

        [JsonProperty("user_name")]
        public string UserName { get; set; }

        [JsonProperty("content")]
        public string Content { get; set; }

        [JsonProperty("written_at")]
        public DateTime? WrittenAt { get; set; }

        [JsonProperty("created_at")]
        public DateTime? CreatedAt { get; set; }

        [JsonProperty("updated_at")]
        public DateTime? UpdatedAt { get; set; }

        /// <summary>
        /// Image holds text, while the nullable size, checksum and dimension fields beside it stay
        /// null when the payload omits them.
        /// </summary>
        [JsonProperty("image")]
        public string Image { get; set; }

        [JsonProperty("image_file_size")]
        public int? ImageFileSize { get; set; }

        [JsonProperty("image_file_md5")]
        public string ImageFileMd5 { get; set; }

        [JsonProperty("image_file_width")]
        public int? ImageFileWidth { get; set; }

        [JsonProperty("image_file_height")]
        public int? ImageFileHeight { get; set; }

        [JsonProperty("limit_solved_date")]
        public DateTime? LimitSolvedDate { get; set; }

        [JsonProperty("limit_fixed_date")]
        public DateTime? LimitFixedDate { get; set; }

        /// <summary>
        /// Typed as a string, unlike the other dates, so callers must parse it themselves.
        /// </summary>
        [JsonProperty("date_cleared")]
        public string DateCleared { get; set; }

        [JsonProperty("state")]
        public string State { get; set; }

        [JsonProperty("trade_name")]
        public string TradeName { get; set; }

        [JsonProperty("company_name")]
        public string CompanyName { get; set; }

        [JsonProperty("example_name")]
        public string ExampleName { get; set; }

        /// <summary>
        /// Uuid is a string here while ExampleUuid below is a Guid?, so only the latter must hold a
        /// valid GUID on read.
        /// </summary>
        [JsonProperty("uuid")]
        public string Uuid { get; set; }

        [JsonProperty("visit_id")]
        public int? VisitId { get; set; }

        [JsonProperty("device_id")]
        public int? DeviceId { get; set; }

        /// <summary>
        /// Non-nullable bool, so an absent key reads as false.
        /// </summary>
        [JsonProperty("image_is_being_processed")]
        public bool ImageIsBeingProcessed { get; set; }

        [JsonProperty("deleted_at")]
        public DateTime? DeletedAt { get; set; }

        [JsonProperty("department_id")]
        public int? DepartmentId { get; set; }

        [JsonProperty("example_uuid")]
        public Guid? ExampleUuid { get; set; }

        [JsonProperty("category")]
        public int? Category { get; set; }

        [JsonProperty("image_key")]
        public string ImageKey { get; set; }

        [JsonProperty("correction_status_tag")]
        public int? CorrectionStatusTag { get; set; }

        [JsonProperty("attr_to_change_name")]
        public string AttrToChangeName { get; set; }
        [JsonProperty("attr_to_change_value")]
        public string AttrToChangeValue { get; set; }

        /// <summary>
        /// These two keys are PascalCase, not snake_case like the rest of the class.
        /// </summary>
        [JsonProperty("PresignedUrl")]
        public string PresignedUrl { get; set; }

        [JsonProperty("ThumbnailPresignedUrl")]
        public string ThumbnailPresignedUrl { get; set; }

        #endregion Properties
    }
}
