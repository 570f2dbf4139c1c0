/*
 * Three-coordinate value used for blueprint origins and scale factors, which also carries its own
 * Id and Rank.
 */
using Newtonsoft.Json;
using System;

namespace BELNOVIK.Switch.Dto.Transmit
{
    public class FcTransmitPoint3DDto
    {
        #region Properties

        [JsonProperty("Id")]
        public Guid Id { get; set; }

        [JsonProperty("Rank")]
        public int Rank { get; set; }

        /// <summary>
        /// Doubles, so an absent coordinate reads as 0.
        /// </summary>
        [JsonProperty("X")]
        public double X { get; set; }

        [JsonProperty("Y")]
        public double Y { get; set; }

        [JsonProperty("Z")]
        public double Z { get; set; }

        #endregion Properties
    }
}
