/*
 * Maps one project from PascalCase JSON, gathering flags, file references with MD5 and size
 * fields, presigned URL strings, dates and nested objects. The nested objects are the creator,
 * locale, phase, type, transmit export resolution and final form templates. They come from the
 * Transmit and FinalForm namespaces as well as this one, so one deserialization call builds the
 * whole tree. Flags are plain bools: an absent key reads as false and a JSON null throws.
 */
using System;
using System.Collections.Generic;
using BELNOVIK.Switch.Dto.Wellalia.FinalForm;
using BELNOVIK.Switch.Dto.Transmit;
using Newtonsoft.Json;

namespace BELNOVIK.Switch.Dto.Wellalia
{
    public class ProjectDto
    {
        [JsonProperty("Active")]
        public bool Active { get; set; }

        [JsonProperty("Architect")]
        public string Architect { get; set; }

        [JsonProperty("BackupFinishedAt")]
        public DateTime? BackupFinishedAt { get; set; }

        [JsonProperty("BuildingPart")]
        public string BuildingPart { get; set; }

        [JsonProperty("ClientAccountId")]
        public int? ClientAccountId { get; set; }

        [JsonProperty("ClientInternalReference")]
        public string ClientInternalReference { get; set; }

        [JsonProperty("ClientName")]
        public string ClientName { get; set; }

        [JsonProperty("CreatedAt")]
        public DateTime CreatedAt { get; set; }

        /// <summary>
        /// CreatedBy and CreatedByUserId are read independently, so the nested object can be null
        /// while the id is set, or the reverse.
        /// </summary>
        [JsonProperty("CreatedBy")]
        public CreatedByDto CreatedBy { get; set; }

        [JsonProperty("CreatedByUserId")]
        public int? CreatedByUserId { get; set; }

        [JsonProperty("CreatedVersion")]
        public string CreatedVersion { get; set; }

        [JsonProperty("DefaultInProgressValue")]
        public int? DefaultInProgressValue { get; set; }

        [JsonProperty("DeletedAt")]
        public DateTime? DeletedAt { get; set; }

        [JsonProperty("Demo")]
        public bool Demo { get; set; }

        [JsonProperty("Description")]
        public string Description { get; set; }

        [JsonProperty("DocumentGeneratedAt")]
        public DateTime? DocumentGeneratedAt { get; set; }

        [JsonProperty("Drawer")]
        public string Drawer { get; set; }

        [JsonProperty("EmailsEnabled")]
        public bool EmailsEnabled { get; set; }

        /// <summary>
        /// ExpectedStartDate is a non-nullable DateTime, so an absent key yields DateTime.MinValue
        /// and a JSON null throws.
        /// </summary>
        [JsonProperty("ExpectedStartDate")]
        public DateTime ExpectedStartDate { get; set; }

        /// <summary>
        /// An absent key leaves this list null rather than empty.
        /// </summary>
        [JsonProperty("FinalFormTemplates")]
        public List<FinalFormTemplateDto> FinalFormTemplates { get; set; }

        [JsonProperty("Id")]
        public int Id { get; set; }

        [JsonProperty("Image")]
        public string Image { get; set; }

        [JsonProperty("ImageFileMd5")]
        public string ImageFileMd5 { get; set; }

        /// <summary>
        /// The file size fields are nullable ints, so a size above Int32.MaxValue fails to
        /// deserialize.
        /// </summary>
        [JsonProperty("ImageFileSize")]
        public int? ImageFileSize { get; set; }

        [JsonProperty("ImagePresignedUrl")]
        public string ImagePresignedUrl { get; set; }

        [JsonProperty("IsDone")]
        public bool IsDone { get; set; }

        /// <summary>
        /// Latitude and Longitude are strings, so their numeric text is neither parsed nor
        /// range-checked here.
        /// </summary>
        [JsonProperty("Latitude")]
        public string Latitude { get; set; }

        /// <summary>
        /// Nullable here, unlike OperationDto.Local, so a project without this key keeps null
        /// rather than false.
        /// </summary>
        [JsonProperty("Local")]
        public Boolean? Local { get; set; }

        [JsonProperty("Locale")]
        public LocaleDto Locale { get; set; }

        [JsonProperty("Logo")]
        public string Logo { get; set; }

        [JsonProperty("LogoFileMd5")]
        public string LogoFileMd5 { get; set; }

        [JsonProperty("LogoFileSize")]
        public int? LogoFileSize { get; set; }

        [JsonProperty("Longitude")]
        public string Longitude { get; set; }

        [JsonProperty("MailedAt")]
        public DateTime? MailedAt { get; set; }

        [JsonProperty("Name")]
        public string Name { get; set; }

        [JsonProperty("Phase")]
        public ProjectPhaseDto Phase { get; set; }

        /// <summary>
        /// ProjectUid stays a string while Uuid is parsed as a Guid; no code here links the two.
        /// </summary>
        [JsonProperty("ProjectUid")]
        public string ProjectUid { get; set; }

        [JsonProperty("QrCodeEnabled")]
        public bool QrCodeEnabled { get; set; }

        [JsonProperty("Reference")]
        public string Reference { get; set; }

        [JsonProperty("ReleasedAt")]
        public DateTime? ReleasedAt { get; set; }

        /// <summary>
        /// RootProjectId is nullable, so a JSON null here stays null rather than becoming 0.
        /// </summary>
        [JsonProperty("RootProjectId")]
        public int? RootProjectId { get; set; }

        [JsonProperty("ShortName")]
        public string ShortName { get; set; }

        [JsonProperty("TaskManagementWithPosition")]
        public bool TaskManagementWithPosition { get; set; }

        [JsonProperty("TenantSheetsEnabled")]
        public bool TenantSheetsEnabled { get; set; }

        [JsonProperty("ThumbnailImagePresignedUrl")]
        public string ThumbnailImagePresignedUrl { get; set; }

        /// <summary>
        /// Bound to the key "TimesheetsEnables", so a payload spelling the key differently leaves
        /// this flag false.
        /// </summary>
        [JsonProperty("TimesheetsEnables")]
        public bool TimesheetsEnables { get; set; }

        [JsonProperty("TimeZone")]
        public string TimeZone { get; set; }

        [JsonProperty("TopicArn")]
        public string TopicArn { get; set; }

        /// <summary>
        /// A nested object; a JSON null or absent key leaves it null.
        /// </summary>
        [JsonProperty("TransmitExportResolution")]
        public FcTransmitExportResolutionDto TransmitExportResolution { get; set; }

        [JsonProperty("TweakedAt")]
        public DateTime? TweakedAt { get; set; }

        [JsonProperty("Type")]
        public ProjectTypeDto Type { get; set; }

        [JsonProperty("Unused")]
        public bool Unused { get; set; }

        [JsonProperty("UpdatedAt")]
        public DateTime UpdatedAt { get; set; }

        [JsonProperty("UsedForTest")]
        public bool UsedForTest { get; set; }

        [JsonProperty("Uuid")]
        public Guid Uuid { get; set; }

        [JsonProperty("UuidReadyAt")]
        public DateTime? UuidReadyAt { get; set; }

        [JsonProperty("UuidStartAt")]
        public DateTime? UuidStartAt { get; set; }

        /// <summary>
        /// UuidState is a plain int with no enum, so any integer in the JSON is accepted.
        /// </summary>
        [JsonProperty("UuidState")]
        public int UuidState { get; set; }

        [JsonProperty("Version")]
        public string Version { get; set; }

        [JsonProperty("Xls")]
        public string Xls { get; set; }

        [JsonProperty("XlsFileSize")]
        public int? XlsFileSize { get; set; }

        [JsonProperty("XlsGeneratedAt")]
        public DateTime? XlsGeneratedAt { get; set; }

        [JsonProperty("Zip")]
        public string Zip { get; set; }

        /// <summary>
        /// Zoom is kept as a string, so numeric text passes through unparsed.
        /// </summary>
        [JsonProperty("Zoom")]
        public string Zoom { get; set; }
    }
}
