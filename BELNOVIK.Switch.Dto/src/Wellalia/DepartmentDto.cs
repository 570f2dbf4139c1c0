/*
 * Department with an optional company id and an optional nested company; nothing here keeps the
 * two consistent.
 */
using Newtonsoft.Json;
using System;

namespace BELNOVIK.Switch.Dto.Wellalia
{
    public class DepartmentDto
    {
        #region Propeties
        /// <summary>
        /// The id key is lower-case while the other keys are PascalCase.
        /// </summary>
        [JsonProperty("id")]
        public int Id { get; set; }

        [JsonProperty("CompanyId")]
        public int? CompanyId { get; set; }

        [JsonProperty("Company")]
        public CompaniesDto Company { get; set; }

        [JsonProperty("DeletedAt")]
        public DateTime? DeletedAt { get; set; }
        #endregion Propeties
    }
}
