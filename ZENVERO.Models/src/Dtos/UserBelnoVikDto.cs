/*
 * A user as listed in a project: ids, email, first and last names, a media resource, a project
 * role id, and active and enabled flags.
 */
using Newtonsoft.Json;

namespace ZENVERO.Models.Dtos
{
	public class UserBelnoVikDto
	{
        [JsonProperty("user_id")]
        public string FcUserId { get; set; }

        [JsonProperty("legacy_id")]
        public string LegacyId { get; set; }

        [JsonProperty("email")]
        public string Email { get; set; }

        [JsonProperty("first_name")]
        public string FirstName { get; set; }

        [JsonProperty("last_name")]
        public string LastName { get; set; }

        [JsonProperty("media_resource")]
        public MediaResourceDto MediaResource { get; set; }

        /// <summary>
        /// IsActive and Enabled are separate keys, and each is false when missing from the JSON.
        /// </summary>
        [JsonProperty("is_active")]
        public bool IsActive { get; set; }

        [JsonProperty("project_role_id")]
        public string ProjectRoleId { get; set; }

        [JsonProperty("enabled")]
        public bool Enabled { get; set; }
    }
}
