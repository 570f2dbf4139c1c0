/*
 * Concrete file type for models, adding a name and a version string to the shared file fields.
 */
namespace BELNOVIK.Switch.Dto.Transmit
{
    public class FcTransmitModelDto : FcTransmitFileDto
    {
        #region Properties

        [Newtonsoft.Json.JsonProperty("Name")]
        public string Name { get; set; }

        [Newtonsoft.Json.JsonProperty("Version")]
        public string Version { get; set; }

        #endregion Properties
    }
}
