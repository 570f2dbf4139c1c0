/*
 * One organisation membership, pairing a user id with a membership type and a role, plus a wrapper
 * that holds a list of members and a count.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
namespace ZENVERO.Models.Dtos
{
    public class OrganizationMemberDto
    {
        [JsonProperty("membership_type")]
        public string MemberShipType { get; set; }

        [JsonProperty("user_id")]
        public string UserId { get; set; }

        [JsonProperty("organization_role")]
        public OrganizationRoleDto OrganizationRole { get; set; }
    }

    public class OrganizationMembersDto
    {
        [JsonProperty("organization_members")]
        public List<OrganizationMemberDto> OrganizationMembersList { get; set; }
        /// <summary>
        /// Count is a string here, unlike the int in OrganizationReadDto. Newtonsoft converts a
        /// JSON number into this string when reading.
        /// </summary>
        [JsonProperty("count")]
        public string Count { get; set; }
    }
}
