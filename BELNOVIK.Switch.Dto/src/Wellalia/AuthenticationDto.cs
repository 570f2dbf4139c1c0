/*
 * Email and password pair under PascalCase keys, the same shape as SchedulerAuthenticationDto.
 */
using Newtonsoft.Json;

namespace BELNOVIK.Switch.Dto.Wellalia
{
    public class AuthenticationDto
    {
        #region Properties

        [JsonProperty("Email")]
        public string Email { get; set; }

        [JsonProperty("Password")]
        public string Password { get; set; }

        #endregion Properties
    }
}
