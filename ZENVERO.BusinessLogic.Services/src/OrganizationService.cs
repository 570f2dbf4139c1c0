/*
 * Reads a user's organizations, an organization's subscription and single organizations from
 * microservice endpoints, fetches logo images, and decides whether the current user may open an
 * organization. GetUserOrganizations fills every missing Logo, and GetOrganizationsImages relies
 * on that. HasRightToOpen depends on GetOrganizationSubscription, which returns null on failure. A
 * small text file in the plugin's temp path stores selected organization ids, one per line. The
 * save, read and delete methods share that file through GetSavedIdsFileName.
 */
using AutoMapper;
using ZENVERO.BusinessLogic.Services.Interfaces;
using ZENVERO.Models.Dtos;
using ZENVERO.Models.Models;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

namespace ZENVERO.BusinessLogic.Services
{
    public class OrganizationService : IOrganizationService
    {
        private readonly IMapper _mapper;
        private readonly IPluginContextService _pluginContextService;
        private readonly IMediaService _mediaService;
        private readonly ILoginService _loginService;
        private readonly IReadDataFromMicroServices _readDataFromMicroServices;
        private readonly IFC1Logger _fc1Logger;
        private readonly IUserService _userService;

        public OrganizationService(IMapper mapper, IPluginContextService pluginContextService, IMediaService mediaService, ILoginService loginService, IReadDataFromMicroServices readDataFromMicroServices, IFC1Logger fC1Logger, IUserService userService)
        {
            _mapper = mapper;
            _pluginContextService = pluginContextService;
            _mediaService = mediaService;
            _loginService = loginService;
            _readDataFromMicroServices = readDataFromMicroServices;
            _fc1Logger = fC1Logger;
            _userService = userService;
        }

        public void InitializeUri()
        {
        }

        /// <summary>
        /// Any exception from the request, deserialization or mapping is swallowed, and the method
        /// returns null. The finally block disposes the client in every case.
        /// </summary>
        public async Task<Subscription> GetOrganizationSubscription(User user, string organizationId)
        {
            _fc1Logger.Information(FC1LoggerForWhat.Elastic, "OrganizationService/GetOrganizationSubscription");
            string uri = _pluginContextService.GetApiEndPoint("apiBelnoVikGetOrgaSubscription");
            uri = string.Format(uri, organizationId);
            HttpClient httpClient = _readDataFromMicroServices.CreateHttpClient(uri, user.AccessToken);
            try
            {
                string data = await _readDataFromMicroServices.UseHttpClient(httpClient, uri);
                SubscriptionDto subscriptionDto = JsonConvert.DeserializeObject<SubscriptionDto>(data);
                Subscription subscription = _mapper.Map<Subscription>(subscriptionDto);
                _fc1Logger.Information(FC1LoggerForWhat.Elastic, "OrganizationService/GetOrganizationSubscription result=" + subscription.Id);
                return subscription;
            }
            catch
            {
            }
            finally
            {
                httpClient.Dispose();
            }
            return null;
        }

        public async Task<IEnumerable<Organization>> GetUserOrganizations(User user)
        {
            _fc1Logger.Information(FC1LoggerForWhat.Elastic, $"OrganizationService/GetUserOrganizations for {user.FcUserId}");
            List<OrganizationDto> organizationListDto = new List<OrganizationDto>();
            int cursorSize = 1000;
            int offset = 0;
            string uri = $"{_pluginContextService.GetApiEndPoint("apiBelnoVikOrgaEndPoint")}?offset={offset}&limit={cursorSize}";
            // The client is built once from the first page's URI and reused for every page, with
            // each call passing its own URI.
            HttpClient httpClient = _readDataFromMicroServices.CreateHttpClient(uri, user.AccessToken);
            bool doRead = true;
            // Pages of up to 1000 are read, and offset advances by the number returned, until a
            // page comes back empty. For example, 2350 organizations are read at offsets 0, 1000
            // and 2000, and the request at 2350 returns none and ends the loop.
            while (doRead)
            {
                uri = $"{_pluginContextService.GetApiEndPoint("apiBelnoVikOrgaEndPoint")}?offset={offset}&limit={cursorSize}";
                string data = await _readDataFromMicroServices.UseHttpClient(httpClient, uri);
                OrganizationReadDto organizationReadDto = JsonConvert.DeserializeObject<OrganizationReadDto>(data);
                if (organizationReadDto.Organizations.Any())
                {
                    offset += organizationReadDto.Organizations.Count();
                    organizationListDto.AddRange(organizationReadDto.Organizations);
                }
                else
                {
                    doRead = false;
                }
            }
            httpClient.Dispose();
            var result = organizationListDto.Select(e => _mapper.Map<Organization>(e)).ToList();
            foreach (var item in result)
            {
                // A missing logo becomes an empty MediaResource, so that GetOrganizationsImages
                // can read Logo.Url without a null check.
                if (item.Logo == null)
                {
                    item.Logo = new MediaResource();
                }
            }
            _fc1Logger.Information(FC1LoggerForWhat.Elastic, $"OrganizationService/GetUserOrganizations found {result.Count} orgas");
            return result;
        }

        /// <summary>
        /// Images are fetched one at a time, and only for logos with a non-empty Url. Every Logo
        /// must be non-null, which is true of organizations returned by GetUserOrganizations.
        /// </summary>
        public async Task GetOrganizationsImages(ObservableCollection<Organization> organisations)
        {
            _fc1Logger.Information(FC1LoggerForWhat.Elastic, $"OrganizationService/GetOrganizationsImages");
            foreach (Organization organisation in organisations)
            {
                if (!string.IsNullOrEmpty(organisation.Logo.Url))
                {
                    await _mediaService.GetImage(organisation.Logo, null, "");
                }
            }
        }

        /// <summary>
        /// Delivery users can always open. Anyone else needs a subscription whose OfferType equals
        /// "Enterprise", compared without regard to case. A missing subscription or offer type returns false.
        /// </summary>
        public async Task<bool> HasRightToOpen(string organizationId)
        {
            if (await _userService.IsUserFromDelivery(_loginService.CurrentUser))
            {
                return true;
            }
            // GetOrganizationSubscription returns null on any failure, so a failed lookup denies
            // opening.
            Subscription subscription = await GetOrganizationSubscription(_loginService.CurrentUser, organizationId);
            return subscription != null && subscription.OfferType != null && subscription.OfferType.Equals("Enterprise", StringComparison.InvariantCultureIgnoreCase);
        }
        /// <summary>
        /// Builds the path of the file that the read, save and delete methods below all share.
        /// </summary>
        private string GetSavedIdsFileName()
        {
            _fc1Logger.Information(FC1LoggerForWhat.Elastic, $"OrganizationService/GetSavedIdsFileName");
            return Path.Combine(_pluginContextService.GetTempPath(), "Orgas.txt");
        }

        public List<string> ReadSelectedIdsList()
        {
            _fc1Logger.Information(FC1LoggerForWhat.Elastic, $"OrganizationService/ReadSelectedIdsList");
            string fileFullName = GetSavedIdsFileName();
            if (File.Exists(fileFullName))
            {
                // One id per line, in the order SaveSelectedIdsList wrote them.
                return File.ReadLines(fileFullName).ToList();
            }
            return new List<string>();
        }

        public void SaveSelectedIdsList(List<string> list)
        {
            _fc1Logger.Information(FC1LoggerForWhat.Elastic, $"OrganizationService/SaveSelectedIdsList");
            string fileFullName = GetSavedIdsFileName();
            if (File.Exists(fileFullName))
            {
                File.Delete(fileFullName);
            }
            string directory = Path.GetDirectoryName(fileFullName);
            // CreateDirectory does nothing when the directory already exists, so it only takes
            // effect when the temp folder is missing.
            Directory.CreateDirectory(directory);
            // Each id becomes one line. An empty list produces an empty file, which reads back as
            // an empty list.
            File.WriteAllLines(fileFullName, list);
        }

        public void DeleteSelectedIdsList()
        {
            _fc1Logger.Information(FC1LoggerForWhat.Elastic, $"OrganizationService/DeleteSelectedIdsList");
            string fileFullName = GetSavedIdsFileName();
            try
            {
                // File.Delete does not throw for a missing file. Any other error, such as a locked
                // file or denied access, is ignored.
                File.Delete(fileFullName);
            }
            catch
            {
            }
        }

        public Organization GetOrganization(User user, string organizationId)
        {
            _fc1Logger.Information(FC1LoggerForWhat.Elastic, $"OrganizationService/GetOrganization for {organizationId}");
            // The id is appended to the end of the endpoint text instead of being formatted into
            // it.
            string uri = _pluginContextService.GetApiEndPoint("apiBelnoVikGetOrgaEndPoint") + organizationId;
            HttpClient httpClient = _readDataFromMicroServices.CreateHttpClient(uri, user.AccessToken);
            // Runs the async call on the thread pool and blocks on Result, so the caller waits
            // synchronously and any failure surfaces as an AggregateException.
            string data = Task.Run(() => _readDataFromMicroServices.UseHttpClient(httpClient, uri)).Result;
            OrganizationDto organizationDto = JsonConvert.DeserializeObject<OrganizationDto>(data);
            Organization result = _mapper.Map<Organization>(organizationDto);
            _fc1Logger.Information(FC1LoggerForWhat.Elastic, "OrganizationService/GetUserOrganizations found " + result.Name);
            return result;
        }
    }
}
