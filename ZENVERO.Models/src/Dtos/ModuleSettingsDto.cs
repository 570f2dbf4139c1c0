/*
 * Four on/off switches for a module. Each is a plain bool, so a missing key reads as false.
 */
using Newtonsoft.Json;

namespace ZENVERO.Models.Dtos
{
    public class ModuleSettingsDto
    {
        [JsonProperty("is_observation_library_enabled")]
        public bool IsObservationLibraryEnabled { get; set; }

        [JsonProperty("is_description_enabled")]
        public bool IsDescriptionEnabled { get; set; }

        [JsonProperty("is_photo_enabled")]
        public bool IsPhotoEnabled { get; set; }

        [JsonProperty("is_company_enabled")]
        public bool IsCompanyEnabled { get; set; }
    }
}
