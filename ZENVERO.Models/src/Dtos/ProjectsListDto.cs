/*
 * Wraps the projects array as an IEnumerable of ProjectDto.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace ZENVERO.Models.Dtos
{
	public class ProjectsListDto
	{
		[JsonProperty("projects")]
		public IEnumerable<ProjectDto> Projects { get; set; }
	}
}
