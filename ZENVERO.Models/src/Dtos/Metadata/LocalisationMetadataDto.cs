/*
 * One localisation shape: id, type and color as strings, an outline made of points, a text box,
 * and further point sequences.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace ZENVERO.Models.Dtos.Metadata
{
    public class LocalisationMetadataDto
    {
        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("type")]
        public string Type { get; set; }

        [JsonProperty("color")]
        public string Color { get; set; }

        /// <summary>
        /// Ordered points; the order is kept as given in the JSON list.
        /// </summary>
        [JsonProperty("coordinates")]
        public List<PointDto> Coordinates { get; set; }

        [JsonProperty("text_coordinates")]
        public TextCoordinatesDto TextCoordinates { get; set; }

        /// <summary>
        /// Each inner list is its own point sequence, held apart from Coordinates.
        /// </summary>
        [JsonProperty("islands_coordinates")]
        public List<List<PointDto>> IslandsCoordinates { get; set; }
    }
}
