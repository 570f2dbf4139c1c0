/*
 * Organization membership list with its total count, and the member and role types it holds.
 */
using System.Collections.Generic;

namespace ZENVERO.Models.Models
{
    public class OrganizationMembers
    {
        public List<OrganizationMember> OrganizationMembersList { get; set; }
        /// <summary>
        /// The count is held as a string, so callers must parse it to use it as a number.
        /// </summary>
        public string Count { get; set; }
    }
    /// <summary>
    /// One member: membership type, user ID and role.
    /// </summary>
    public class OrganizationMember
    {
        public string MemberShipType { get; set; }
        public string UserId { get; set; }
        public OrganizationRole OrganizationRole { get; set; }
    }

    public class OrganizationRole
    {
        public string Id { get; set; }
        public string Name { get; set; }
    }
}
