/*
 * Named page size given as width and height doubles under PascalCase keys; no unit is set here.
 */
using Newtonsoft.Json;

namespace BELNOVIK.Switch.Dto.Transmit
{
    public class FcTransmitPdfSizeDto
    {
        #region Properties

        [JsonProperty("Height")]
        public double Height { get; set; }

        [JsonProperty("Name")]
        public string Name { get; set; }

        [JsonProperty("Width")]
        public double Width { get; set; }

        #endregion Properties
    }
}
