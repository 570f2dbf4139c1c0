/*
 * Reads user data from the remote user API. The fetching methods build a URL from a configured
 * endpoint name and open an HttpClient with a token through IReadDataFromMicroServices. They
 * dispose that client in a finally block, so it is released whether the call succeeds or throws,
 * and their catch blocks rethrow unchanged. User payloads are deserialised into UserBelnoVikDto
 * and mapped to User. IsProjectEditor builds on GetProjectUsers, and IsUserFromDelivery inspects a
 * permission list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using AutoMapper;
using ZENVERO.BusinessLogic.Services.Interfaces;
using ZENVERO.Models.Dtos;
using ZENVERO.Models.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ZENVERO.BusinessLogic.Services
{
  public class UserService : IUserService
  {
    #region Attributes
    private readonly IMapper _mapper;
    private readonly IPluginContextService _pluginContextService;
    private readonly IReadDataFromMicroServices _readDataFromMicroServices;
    private readonly IFC1Logger _fc1Logger;
    #endregion

    #region Constructors
    public UserService(IMapper mapper, IPluginContextService pluginContextService, IReadDataFromMicroServices readDataFromMicroServices, IFC1Logger fc1Logger)
    {
      this._mapper = mapper;
      this._pluginContextService = pluginContextService;
      this._readDataFromMicroServices = readDataFromMicroServices;
      this._fc1Logger = fc1Logger;
    }
    #endregion

    #region Methods
    /// <summary>
    /// The user id is appended directly to the endpoint value, so the configured endpoint must end
    /// where the id belongs. The client uses currentUser's access token, not one tied to userId.
    /// </summary>
    public async Task<User> GetUserInfo(User currentUser, string userId)
    {
      this._fc1Logger.Information(FC1LoggerForWhat.Elastic, "UserService/GetUserInfo for " + userId);

      string url        = this._pluginContextService.GetApiEndPoint("apiBelnoVikGetUserEndPoint") + userId;
      HttpClient httpClient = this._readDataFromMicroServices.CreateHttpClient(url, currentUser.AccessToken);

      try
      {
        string responseJson = await this._readDataFromMicroServices.UseHttpClient(httpClient, url, HttpStatusCode.OK);
        User user  = this.ReadFromJsonBelnovik(responseJson);
        this._fc1Logger.Information(FC1LoggerForWhat.Elastic, "UserService/GetUserInfo for " + userId + " result " + user.Name);
        return user;
      }
      catch
      {
        throw;
      }
      finally
      {
        httpClient.Dispose();
      }
    }

    /// <summary>
    /// Fetches through GetDatas with the token and the "members" key. It returns null, not an empty
    /// list, when GetDatas returns null.
    /// </summary>
    public async Task<List<User>> GetProjectUsers(Project project, string token)
    {
      this._fc1Logger.Information(FC1LoggerForWhat.Elastic, "UserService/GetProjectUsers for " + project.Id + " ");

      string url        = string.Format(this._pluginContextService.GetApiEndPoint("apiBelnoVikGetProjectUserEndPoint"), project.Id);
      HttpClient httpClient = this._readDataFromMicroServices.CreateHttpClient(url, token);

      try
      {
        string response = await this._readDataFromMicroServices.GetDatas(url, token, "members");
        if (response != null)
        {
          return JsonConvert.DeserializeObject<List<UserBelnoVikDto>>(response).Select(e => this._mapper.Map<User>(e)).ToList();
        }
        else
        {
          return null;
        }
      }
      catch
      {
        throw;
      }
      finally
      {
        httpClient.Dispose();
      }
    }

    /// <summary>
    /// Returns true only when a project member's FcUserId equals userId and its ProjectRoleId is
    /// one of two fixed role identifiers. A null member list, an unknown user or any other role
    /// gives false.
    /// </summary>
    public async Task<bool> IsProjectEditor(Project project, string userId, string token)
    {
      List<User> users = await this.GetProjectUsers(project, token);
      User user  = users?.FirstOrDefault(u => u.FcUserId == userId);
      if (user != null)
      {
        if (user.ProjectRoleId == "041391c6-cb0a-4157-bb5e-fc3469ea9c69" || user.ProjectRoleId == "a5403a10-6cf2-4a1f-84d1-c772f63594c7")
        {
          return true;
        }
      }

      return false;
    }

    /// <summary>
    /// Blocking counterpart of GetUserInfo: the request runs on Task.Run and is waited on with
    /// .Result, so request failures reach the caller as an AggregateException.
    /// </summary>
    public User GetUserInfoSync(User currentUser, string userId)
    {
      this._fc1Logger.Information(FC1LoggerForWhat.Elastic, "UserService/GetUserInfoSync for " + userId + " ");

      string url        = this._pluginContextService.GetApiEndPoint("apiBelnoVikGetUserEndPoint") + userId;
      HttpClient httpClient = this._readDataFromMicroServices.CreateHttpClient(url, currentUser.AccessToken);

      try
      {
        string response = Task.Run(() => this._readDataFromMicroServices.UseHttpClient(httpClient, url, HttpStatusCode.OK)).Result;
        // Only parsing, mapping and logging are guarded here. A malformed payload, or a mapping
        // that yields null so that user.Name throws, returns an empty User instead of an error.
        try
        {
          User user = this.ReadFromJsonBelnovik(response);
          this._fc1Logger.Information(FC1LoggerForWhat.Elastic, "UserService/GetUserInfoSync for " + userId + " result " + user.Name);
          return user;
        }
        catch (Exception)
        {
          return new User();
        }
      }
      catch
      {
        throw;
      }
      finally
      {
        httpClient.Dispose();
      }
    }

    private User ReadFromJsonBelnovik(string content)
    {
      UserBelnoVikDto userDto = JsonConvert.DeserializeObject<UserBelnoVikDto>(content);
      return this._mapper.Map<User>(userDto);
    }


    /// <summary>
    /// Returns true only when the response is a JSON array holding the string "read-admin-portal".
    /// Elements that are not strings are skipped, and the loop stops at the first match.
    /// </summary>
    public async Task<bool> IsUserFromDelivery(User user)
    {
      this._fc1Logger.Information(FC1LoggerForWhat.Elastic, "UserService/IsUserFromDelivery for " + user.FcUserId);

      bool itIs = false;
      // appeler le endpoint pour avoir la liste des permissions du user
      string url        = this._pluginContextService.GetApiEndPoint("apiBelnoVikGetUserSpecial");
      HttpClient httpClient = this._readDataFromMicroServices.CreateHttpClient(url, user.AccessToken);

      try
      {
        string response = await this._readDataFromMicroServices.UseHttpClient(httpClient, url, HttpStatusCode.OK);
        // Null, empty and "[]" responses skip parsing. A JSON value that is not an array makes the
        // as-cast yield null, so all of these cases leave the result false.
        if (!string.IsNullOrEmpty(response) && (response != "[]"))
        {
          JArray list = JsonConvert.DeserializeObject(response) as JArray;
          if ((list is not null) && (list.Count > 0))
          {
            for (int i = 0; i < list.Count; i++)
            {
              JToken jToken = list[i];
              if (jToken is JValue jValue && jValue.Type == JTokenType.String)
              {
                if (jValue.Value.ToString() == "read-admin-portal")
                {
                  itIs = true;
                  break;
                }
              }
            }
          }
        }
      }
      catch
      {
        throw;
      }
      finally
      {
        httpClient.Dispose();
      }

      this._fc1Logger.Information(FC1LoggerForWhat.Elastic, $"UserService/IsUserFromDelivery for {user.FcUserId} result = {itIs}");
      return itIs;
    }

    #endregion
  }
}
