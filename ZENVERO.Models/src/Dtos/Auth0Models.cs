/*
 * Newtonsoft.Json shapes for a login reply and for a token endpoint's success and error bodies.
 * They hold data only, with no behaviour and no shared state.
 */
using Newtonsoft.Json;
using System;

namespace ZENVERO.Models.Dtos
{
    public class Auth0LoginResponse
    {
        [JsonProperty("expiresAt")]
        public DateTime ExpiresAt { get; set; }

        [JsonProperty("status")]
        public string Status { get; set; }

        [JsonProperty("sessionToken")]
        public string SessionToken { get; set; }
    }


    /// <summary>
    /// These members have no JsonProperty, so Newtonsoft binds them by member name. Renaming them
    /// to PascalCase would change the JSON keys that are read and written.
    /// </summary>
    public class TokenError
    {
        public string error { get; set; }

        public string error_description { get; set; }
    }

    public class TokenReturn
    {
        public string access_token { get; set; }

        public string refresh_token { get; set; }

        public string id_token { get; set; }

        public string scope { get; set; }

        /// <summary>
        /// Follows OAuth 2.0 naming: the token lifetime in seconds, not a point in time.
        /// </summary>
        public int expires_in { get; set; }

        public string token_type { get; set; }
    }
}
