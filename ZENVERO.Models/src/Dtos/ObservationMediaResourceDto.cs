/*
 * Links one media resource to an observation, with its own id, a position and a client-side
 * creation time.
 */
using Newtonsoft.Json;
using System;

namespace ZENVERO.Models.Dtos
{
    public class ObservationMediaResourceDto
    {
        [JsonProperty("id")]
        public System.Guid Id { get; set; }

        /// <summary>
        /// A long position that gives this media's place among the observation's media.
        /// </summary>
        [JsonProperty("position")]
        public long Position { get; set; }

        [JsonProperty("cleint_created_at")]
        public System.DateTime ClientCreatedAt { get; set; }

        [JsonProperty("media_resource")]
        public MediaResourceDto MediaResource { get; set; }
    }
}
