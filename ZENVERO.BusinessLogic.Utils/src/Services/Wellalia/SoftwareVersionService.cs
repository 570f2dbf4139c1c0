/*
 * Fetches version details for a named software over HTTP and maps the JSON reply onto
 * SoftwareVersion through AutoMapper.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using AutoMapper;
using ZENVERO.BusinessLogic.Utils.Helpers;
using ZENVERO.BusinessLogic.Utils.Models.Wellalia;
using ZENVERO.BusinessLogic.Utils.Services.Belnovik.Interfaces;
using ZENVERO.BusinessLogic.Utils.Services.Wellalia.Interfaces;
using BELNOVIK.Switch.Dto.Wellalia;
using Newtonsoft.Json;

namespace ZENVERO.BusinessLogic.Utils.Services.Wellalia
{
	public class SoftwareVersionService : ISoftwareVersionService
	{
		private readonly IMapper _mapper;
		private readonly ISettingsService _settingsService;

		public SoftwareVersionService(IMapper mapper, ISettingsService settingsService)
		{
			_mapper = mapper;
			_settingsService = settingsService;
		}

		public async Task<SoftwareVersion> GetSoftwareVersion(string softwareName)
		{
			// The fixed base URL gets its host replaced using the configured BackendUrl.
			string                      apiBaseUrl           = UrlUtils.ReplaceHost(@"https://versions.example/api/v1/", _settingsService.BackendUrl);
			string                      softwareVersionRoute = @"softwares/versions/{0}.json";
			SoftwareVersion softwareVersion      = null;

			// For example, "tool" gives "softwares/versions/tool.json", which is resolved against
			// the base address.
			softwareVersionRoute = string.Format(softwareVersionRoute, softwareName);

			using (HttpClient httpClient = new HttpClient())
			{
				httpClient.BaseAddress = new Uri(apiBaseUrl);

				HttpResponseMessage response = await httpClient.GetAsync(softwareVersionRoute);

				// A missing entry yields null instead of an exception.
				if (response.StatusCode == HttpStatusCode.NotFound)
				{
					return null;
				}

				// Any other non-success status throws HttpRequestException here, so only
				// successful bodies are parsed.
				response.EnsureSuccessStatusCode();

				SoftwareVersioningDto softwareVersioningDto = JsonConvert.DeserializeObject<SoftwareVersioningDto>(await response.Content.ReadAsStringAsync());

				// The mapper configuration turns the DTO into the model.
				softwareVersion = _mapper.Map<SoftwareVersion>(softwareVersioningDto);
			}

			return softwareVersion;
		}
	}
}
