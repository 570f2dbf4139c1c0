/*
 * Holds the custom attributes of one final-form field as JSON data.
 */
using Newtonsoft.Json;

namespace BELNOVIK.Switch.Dto.Wellalia.FinalForm
{
    public class FinalFormFieldCustomAttributesDto
    {
        [JsonProperty("available_values")]
        public string[] AvailableValues { get; set; }

        /// <summary>
        /// Ignore makes a JSON null skip this int, leaving 0 instead of throwing; serialization
        /// still always writes it.
        /// </summary>
        [JsonProperty("compliant", NullValueHandling = NullValueHandling.Ignore)]
        public int Compliant { get; set; }

        [JsonProperty("mode")]
        public int Mode { get; set; }
    }
}
