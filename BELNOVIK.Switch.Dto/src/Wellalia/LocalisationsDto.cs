/*
 * Describes one localisation of a project in PascalCase JSON. It holds blueprint and PDF
 * references with their MD5 and size fields, position values, a QR code string and a Guid Uuid
 * beside the integer Id. Files are referenced only by strings, and the class fetches and checks
 * nothing.
 */
using System;
using Newtonsoft.Json;

namespace BELNOVIK.Switch.Dto.Wellalia
{
    public class LocalisationsDto
    {

        [JsonProperty("Blueprint")]
        public string Blueprint { get; set; }

        [JsonProperty("BlueprintFileMd5")]
        public string BlueprintFileMd5 { get; set; }

        /// <summary>
        /// ClientCreatedAt is an integer, not a DateTime, so no date parsing is applied to it.
        /// </summary>
        [JsonProperty("ClientCreatedAt")]
        public int? ClientCreatedAt { get; set; }

        [JsonProperty("BlueprintKey")]
        public string BlueprintKey { get; set; }

        /// <summary>
        /// CreatedAt and UpdatedAt are non-nullable, so a JSON null for either throws, unlike the
        /// other timestamps here.
        /// </summary>
        [JsonProperty("CreatedAt")]
        public DateTime CreatedAt { get; set; }

        [JsonProperty("CreatedFromId")]
        public int? CreatedFromId { get; set; }

        [JsonProperty("DeletedAt")]
        public DateTime? DeletedAt { get; set; }

        /// <summary>
        /// Start and end positions are nullable doubles, while Position is a plain int that throws
        /// on a JSON null.
        /// </summary>
        [JsonProperty("EndPosition")]
        public double? EndPosition { get; set; }

        [JsonProperty("Id")]
        public int Id { get; set; }

        [JsonProperty("Metadata")]
        public string Metadata { get; set; }

        [JsonProperty("Name")]
        public string Name { get; set; }

        [JsonProperty("Pdf")]
        public string Pdf { get; set; }

        [JsonProperty("PdfFileSize")]
        public int? PdfFileSize { get; set; }

        [JsonProperty("PdtGeneratedAt")]
        public DateTime? PdtGeneratedAt { get; set; }

        [JsonProperty("Position")]
        public int Position { get; set; }

        [JsonProperty("ProjectId")]
        public int ProjectId { get; set; }

        [JsonProperty("QrCodeString")]
        public string QrCodeString { get; set; }

        [JsonProperty("StartPosition")]
        public double? StartPosition { get; set; }

        [JsonProperty("UpdatedAt")]
        public DateTime UpdatedAt { get; set; }

        [JsonProperty("Uuid")]
        public Guid Uuid { get; set; }
    }

}
