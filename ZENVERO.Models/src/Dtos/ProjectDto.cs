/*
 * Project record as exchanged in JSON: identifiers, name and description, dates, creating user,
 * organization and workspace, state flags, locale, an attached media resource and a status string.
 * ProjectsListDto carries a sequence of these.
 */
using Newtonsoft.Json;

namespace ZENVERO.Models.Dtos
{
    public class ProjectDto
    {
        [JsonProperty("project_id")]
        public string Id { get; set; }
        
        /// <summary>
        /// Newtonsoft writes this key with the capital L exactly as spelled; when reading, it also
        /// matches other casings by default.
        /// </summary>
        [JsonProperty("Legacy_Id")]
        public string LegacyId { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("description")]
        public string Description { get; set; }

        /// <summary>
        /// Dates stay strings, so this type imposes no format; any parsing happens where they are
        /// used.
        /// </summary>
        [JsonProperty("created_at")]
        public string CreateDate { get; set; }

        [JsonProperty("end_date")]
        public string EndDate { get; set; }

        [JsonProperty("created_by_id")]
        public string CreateById { get; set; }

        [JsonProperty("business_organization_id")]
        public string OrganizationId { get; set; }

        /// <summary>
        /// IsActive, IsDone, IsArchived and IsOccupiedSiteRenovation are not nullable, so a key
        /// absent from the JSON leaves each of them false.
        /// </summary>
        [JsonProperty("is_active")]
        public bool IsActive { get; set; }

        [JsonProperty("is_done")]
        public bool IsDone { get; set; }

        [JsonProperty("is_archived")]
        public bool IsArchived { get; set; }

        [JsonProperty("locale")]
        public string Locale { get; set; }
        
        [JsonProperty("media_resource")]
        public MediaResourceDto MediaResource { get; set; }

        [JsonProperty("client_reference")]
        public string ClientReference { get; set; }

        [JsonProperty("workspace_id")]
        public string WorkSpaceId { get; set; }

        [JsonProperty("status")]
        public string Status { get; set; }

        [JsonProperty("is_occupied_site_renovation")]
        public bool IsOccupiedSiteRenovation { get; set; }
    }
}
