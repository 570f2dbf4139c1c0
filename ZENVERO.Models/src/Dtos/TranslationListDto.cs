/*
 * The translations of one name, plus a fallback string kept in Default under translation_fallback.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace ZENVERO.Models.Dtos
{
	public class TranslationListDto
	{
	    [JsonProperty("translation_fallback")]
        public string Default { get; set; } 
		
        [JsonProperty("translations")]
        public List<TranslationDto> Transations { get; set;}
	}
}
