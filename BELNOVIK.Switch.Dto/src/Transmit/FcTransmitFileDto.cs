/*
 * Abstract base for transmitted files: identity, path, timestamps, download links and status,
 * inherited by models, worksheets and blueprints.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace BELNOVIK.Switch.Dto.Transmit
{
    public abstract class FcTransmitFileDto
    {
        #region Properties

        [JsonProperty("CreationTime")]
        public DateTime? CreationTime { get; set; }

        [JsonProperty("FilePath")]
        public string FilePath { get; set; }

        [JsonProperty("Id")]
        public Guid Id { get; set; }

        [JsonProperty("LastWriteTime")]
        public DateTime? LastWriteTime { get; set; }

        /// <summary>
        /// The JSON key is the singular PresignedUrl, but it holds a list of strings.
        /// </summary>
        [JsonProperty("PresignedUrl")]
        public List<string> PresignedUrls { get; set; }

        [JsonProperty("Status")]
        public FcTransmitFileStatusDto Status { get; set; }

        #endregion Properties
    }
}
