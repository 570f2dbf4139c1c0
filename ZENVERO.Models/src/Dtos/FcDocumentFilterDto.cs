/*
 * A filter sent when searching documents: an optional parent id and a search term. With default
 * settings, a null ParentId is written as JSON null.
 */
using Newtonsoft.Json;
using System;


namespace ZENVERO.Models.Dtos
{
    public class FcDocumentFilterDto
    {
        [JsonProperty("id")]
        public Guid? ParentId { get; set; }

        [JsonProperty("search_term")]
        public string Name { get; set; }
    }
}
