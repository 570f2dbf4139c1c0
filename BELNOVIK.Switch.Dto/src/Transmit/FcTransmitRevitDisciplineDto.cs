/*
 * Discipline variant that adds 2D and 3D view template numbers as non-nullable ints, which default
 * to 0 when absent.
 */
namespace BELNOVIK.Switch.Dto.Transmit
{
    public class FcTransmitRevitDisciplineDto : FcTransmitDisciplineDto
    {
        #region Properties

        [Newtonsoft.Json.JsonProperty("ViewTemplate2D")]
        public int ViewTemplate2D { get; set; }

        [Newtonsoft.Json.JsonProperty("ViewTemplate3D")]
        public int ViewTemplate3D { get; set; }

        #endregion Properties
    }
}
