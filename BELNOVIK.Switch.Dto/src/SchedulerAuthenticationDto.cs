/*
 * Email and password login pair, serialized under the PascalCase keys Email and Password.
 */
using Newtonsoft.Json;

namespace BELNOVIK.Switch.Dto
{
    public class SchedulerAuthenticationDto
    {
        #region Properties

        [JsonProperty("Email")]
        public string Email { get; set; }

        [JsonProperty("Password")]
        public string Password { get; set; }

        #endregion Properties
    }
}
