/*
 * Pairs a client id with a token string, nested in UserDto as RubyToken.
 */
using Newtonsoft.Json;

namespace BELNOVIK.Switch.Dto.Wellalia
{
    public class RubyTokenDto
    {
        [JsonProperty("client_id")]
        public string ClientId { get; set; }

        [JsonProperty("token")]
        public string Token { get; set; }

    }
}
