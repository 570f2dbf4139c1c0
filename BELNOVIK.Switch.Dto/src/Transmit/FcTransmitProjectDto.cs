/*
 * Root of a transmitted project: identifiers, options and flags, then the nested models,
 * disciplines, worksheets and their files. Each list is typed with a concrete class, so the whole
 * tree deserializes in one pass.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace BELNOVIK.Switch.Dto.Transmit
{
    public class FcTransmitProjectDto
    {
        #region Properties

        /// <summary>
        /// ApiOperationId is a non-nullable int while ApiProjectId is nullable, so only the project
        /// id can come through as null.
        /// </summary>
        [JsonProperty("ApiOperationId")]
        public int ApiOperationId { get; set; }

        [JsonProperty("ApiProjectId")]
        public int? ApiProjectId { get; set; }

        [JsonProperty("AutoZonable")]
        public bool AutoZonable { get; set; }

        [JsonProperty("Comment")]
        public string Comment { get; set; }

        /// <summary>
        /// Non-nullable DateTime, so a missing key leaves DateTime.MinValue.
        /// </summary>
        [JsonProperty("Date")]
        public DateTime Date { get; set; }

        [JsonProperty("ExportResolution")]
        public FcTransmitExportResolutionDto ExportResolution { get; set; }

        [JsonProperty("Id")]
        public Guid Id { get; set; }

        [JsonProperty("ImagePresignedUrl")]
        public string ImagePresignedUrl { get; set; }

        [JsonProperty("KeepExistingWorksheet")]
        public bool KeepExistingWorksheet { get; set; }

        [JsonProperty("Models")]
        public List<FcTransmitModelDto> Models { get; set; }

        [JsonProperty("Name")]
        public string Name { get; set; }

        /// <summary>
        /// The JSON key is Type while the property is Phase; search by the key when matching
        /// payloads.
        /// </summary>
        [JsonProperty("Type")]
        public FcTransmitProjectPhaseDto Phase { get; set; }

        /// <summary>
        /// A single string here, whereas FcTransmitFileDto maps the same key to a list.
        /// </summary>
        [JsonProperty("PresignedUrl")]
        public string PresignedUrl { get; set; }

        [JsonProperty("PrimaryDiscipline")]
        public FcTransmitPrimaryDisciplineDto PrimaryDiscipline { get; set; }

        [JsonProperty("RevitDisciplines")]
        public List<FcTransmitRevitDisciplineDto> RevitDisciplines { get; set; }

        [JsonProperty("SecondaryDisciplines")]
        public List<FcTransmitSecondaryDisciplineDto> SecondaryDisciplines { get; set; }

        [JsonProperty("Worksheets")]
        public List<FcTransmitWorksheetDto> Worksheets { get; set; }

        [JsonProperty("Source")]
        public FcTransmitProjectSourceDto Source { get; set; }

        [JsonProperty("ThumbnailImagePresignedUrl")]
        public string ThumbnailImagePresignedUrl { get; set; }

        #endregion Properties
    }
}
