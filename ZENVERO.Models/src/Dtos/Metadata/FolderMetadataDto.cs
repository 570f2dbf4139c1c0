/*
 * Folder-level metadata: a list of localisation shapes plus one boolean flag.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace ZENVERO.Models.Dtos.Metadata
{
    public class FolderMetadataDto
    {
        [JsonProperty("localisations")]
        public List<LocalisationMetadataDto> Localisations { get; set; }

        /// <summary>
        /// Bound to the key includes_area_and_names, not to the property name, whenever it is read
        /// or written.
        /// </summary>
        [JsonProperty("includes_area_and_names")]
        public bool PdfHasHatches { get; set; }
    }
}
