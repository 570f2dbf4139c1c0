/*
 * Request to lock a project for a user and operation until a given time, with every id as a
 * non-nullable int.
 */
using Newtonsoft.Json;
using System;

namespace BELNOVIK.Switch.Dto.Transmit
{
    public class ProjectLockRequestDto
    {
        #region Properties
        /// <summary>
        /// Non-nullable; Newtonsoft.Json writes it as an ISO 8601 string by default.
        /// </summary>
        [JsonProperty("LockedUntil")]
        public DateTime LockedUntil { get; set; }

        [JsonProperty("OperationId")]
        public int OperationId { get; set; }

        [JsonProperty("ProjectId")]
        public int ProjectId { get; set; }

        [JsonProperty("UserId")]
        public int UserId { get; set; }

        [JsonProperty("UserName")]
        public string UserName { get; set; }
        #endregion Properties
    }
}
