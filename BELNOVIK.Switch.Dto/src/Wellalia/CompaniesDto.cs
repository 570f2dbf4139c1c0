/*
 * Company with a lower-case id key but PascalCase Name and DeletedAt keys; DeletedAt stays null
 * when no value is given.
 */
using Newtonsoft.Json;
using System;


namespace BELNOVIK.Switch.Dto.Wellalia
{
    public class CompaniesDto
    {
        #region Properties

        [JsonProperty("id")]
        public int Id { get; set; }

        [JsonProperty("Name")]
        public string Name { get; set; }

        [JsonProperty("DeletedAt")]
        public DateTime? DeletedAt { get; set; }
        #endregion Properties
    }
}
