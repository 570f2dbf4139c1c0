/*
 * Holds the client credentials and grant fields of a token request under snake_case keys.
 */
using Newtonsoft.Json;

namespace BELNOVIK.Switch.Dto.Oauth
{
    public class OauthDto
    {
        #region Properties

        [JsonProperty("client_id")]
        public string ClientId { get; set; }

        [JsonProperty("client_secret")]
        public string ClientSecret { get; set; }

        [JsonProperty("grant_type")]
        public string GrantType { get; set; }

        [JsonProperty("password")]
        public string Password { get; set; }

        /// <summary>
        /// UserName maps to the key username, with no underscore, unlike client_id and grant_type.
        /// </summary>
        [JsonProperty("username")]
        public string UserName { get; set; }

        #endregion Properties
    }
}
