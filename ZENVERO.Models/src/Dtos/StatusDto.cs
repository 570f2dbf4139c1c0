/*
 * A status with id, name, color, position and translated names; it meets ILocalizableDto through
 * Name and Names.
 */
using System;
using System.Collections.Generic;
using ZENVERO.Models.Interfaces;
using Newtonsoft.Json;

namespace ZENVERO.Models.Dtos
{
	public class StatusDto : ILocalizableDto
	{
        [JsonProperty("id")]
        public Guid Id { get; set; }
        
        [JsonProperty("name")]
        public string Name { get; set; }
        
        [JsonProperty("color")]
        public string Color { get; set; }

        [JsonProperty("position")]
        public int Position { get; set; }
        
        [JsonProperty("names")]
        public TranslationListDto Names { get; set; }

        /// <summary>
        /// Has no JsonProperty, so Newtonsoft uses the property name ToStatuses itself; its entries
        /// are StatusDto too, so the structure can nest.
        /// </summary>
        public IList<StatusDto> ToStatuses { get; set; }
	}
}
