/*
 * Fetches JSON from bearer-token HTTP endpoints through two stacks: an HttpClient path
 * (CreateHttpClient, UseHttpClient, ReadHttpClientStream, combined in GetDatas) and an
 * HttpWebRequest path (CreateWebRequest, UseWebResquest, and the paging loop in GetDatasOffset).
 * GetDatas and GetDatasOffset pull out the top-level property named by key, and GetDatasOffset
 * also turns it into a typed list. Unexpected statuses, and web errors that carry a body, go
 * through SendDownloadError. It parses the body into one of two error shapes and throws a
 * WebException or HttpRequestException that carries the extracted message. Localize is separate
 * from the HTTP code and picks a locale-specific name.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using ZENVERO.BusinessLogic.Services.Interfaces;
using ZENVERO.Models.Dtos;
using ZENVERO.Models.Interfaces;

namespace ZENVERO.BusinessLogic.Services;

public class ReadDataFromMicroServices : IReadDataFromMicroServices
{
    private readonly IFC1Logger _fc1Logger;

    public ReadDataFromMicroServices(IFC1Logger fC1Logger) 
    {
        _fc1Logger = fC1Logger;
    }

    public async Task<string> GetDatas(string url, string token, string key)
    {
        _fc1Logger.Information(FC1LoggerForWhat.Elastic, "ReadDataFromMicroServices/GetDatas " + key);
        HttpClient httpClient = CreateHttpClient(url, token);
        // UseHttpClient throws for any status other than OK, so only a success body gets here. A
        // missing key makes the indexer return null, and ToString then throws.
        JObject jObject = JsonConvert.DeserializeObject<JObject>(await UseHttpClient(httpClient, url, HttpStatusCode.OK));
        // For a JSON string value, ToString gives the text without quotes. For an object or array,
        // it gives indented JSON.
        string? jObjectDatas = jObject[key]!.ToString();
        httpClient.Dispose();
        return jObjectDatas;
    }

    /// <summary>
    /// With a dto, the body is written here, so the returned request only needs GetResponseAsync. A
    /// string dto is sent as an empty JSON object, not as its content, and default or null members
    /// are left out.
    /// </summary>
    public HttpWebRequest CreateWebRequest(string url, string method, string token, object? dto = null)
    {
        _fc1Logger.Information(FC1LoggerForWhat.Elastic, "ReadDataFromMicroServices/CreateWebRequest " + method);
        HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
        request.Method = method;
        request.PreAuthenticate = true;
        request.Headers.Add("Authorization", "Bearer " + token);
        request.ContentType = "application/json; charset=utf-8";
        if (dto != null)
        {
            string postData = "";
            if (dto is string)
                postData = "{}";
            else
            {
                JsonSerializerSettings settings = new()
                {
                    DefaultValueHandling = DefaultValueHandling.Ignore,
                    NullValueHandling = NullValueHandling.Ignore
                };
                postData = JsonConvert.SerializeObject(dto, settings);
            }

            // ContentLength counts UTF-8 bytes rather than characters, so "é" counts as 2. It
            // matches what the StreamWriter writes, because its default encoding is UTF-8 without
            // a BOM.
            request.ContentLength = System.Text.Encoding.UTF8.GetBytes(postData).Length;
            using (StreamWriter writer = new(request.GetRequestStream()))
            {
                writer.Write(postData);
            }
        }
        return request;
    }

    /// <summary>
    /// Reads pages of up to 250 items until one comes back empty, then returns everything it
    /// collected.
    /// </summary>
    public async Task<List<T>> GetDatasOffset<T>(string url, string token, string key, string method, object? dto, HttpStatusCode caseOk)
    {
        _fc1Logger.Information(FC1LoggerForWhat.Elastic, "ReadDataFromMicroServices/GetDatasOffset " + key);
        List<T> returnList = [];
        int offset = 0;
        int limit = 250;
        try
        {
            bool doRead = true;
            while (doRead)
            {
                string limitedUrl = url;
                // Keeps any existing query, so "items?type=a" becomes
                // "items?type=a&offset=0&limit=250".
                if (url.Contains('?'))
                    limitedUrl += "&";
                else
                    limitedUrl += "?";
                limitedUrl += $"offset={offset}&limit={limit}";
                // A new request is built for every page, and the same dto body is sent again each
                // time.
                HttpWebRequest request = CreateWebRequest(limitedUrl, method, token, dto);
                using (HttpWebResponse response = await request.GetResponseAsync() as HttpWebResponse)
                {
                    string result = new StreamReader(response.GetResponseStream()!).ReadToEnd();
                    JObject jObject = JsonConvert.DeserializeObject<JObject>(result);
                    string? jObjectDatas = jObject[key]!.ToString();
                    List<T> list = JsonConvert.DeserializeObject<List<T>>(jObjectDatas);
                    // GetResponseAsync throws WebException for error statuses, so the else branch
                    // only sees other statuses, such as 204 when caseOk is 200.
                    if (response.StatusCode == caseOk)
                    {
                        if (list.Count > 0)
                        {
                            returnList.AddRange(list);
                            // The offset grows by the number of items actually returned. Pages of
                            // 250, 250 and 37 request offsets 0, 250, 500 and then 537, and the
                            // empty page at 537 ends the loop.
                            offset += list.Count;
                        }
                        else
                            return returnList;
                    }
                    else
                        SendDownloadError(result, new WebException(), url);
                }
            }
        }
        catch (WebException e)
        {
            // Covers failures with no response, such as a network error or the response-less
            // WebException thrown by SendDownloadError inside the loop; these propagate unchanged.
            if (e.Response == null) { throw; }
            string result = new StreamReader(e.Response.GetResponseStream() ?? throw e).ReadToEnd();
            if (string.IsNullOrEmpty(result)) { throw; }

            // The response here is not null, so SendDownloadError throws a WebException that keeps
            // the original status and response.
            SendDownloadError(result, e);
        }
        catch (Exception)
        {
            throw;
        }
        return null;

    }

    public async Task<string> UseWebResquest(HttpWebRequest request, HttpStatusCode caseOk)
    {
        _fc1Logger.Information(FC1LoggerForWhat.Elastic, "ReadDataFromMicroServices/UseWebResquest");
        try
        {
            using (HttpWebResponse response = await request.GetResponseAsync() as HttpWebResponse)
            {
                string result = new StreamReader(response.GetResponseStream()).ReadToEnd();
                if (response.StatusCode == caseOk)
                    return result;
                else
                    SendDownloadError(result, new WebException(), request.Address.AbsolutePath);
            }
        }
        catch (WebException e)
        {

            if (e.Response == null) { throw; }
            // A 409 Conflict is rethrown as is, so the caller gets the original exception and
            // response.
            if (e.Response is HttpWebResponse httpResponse && httpResponse.StatusCode == HttpStatusCode.Conflict) { throw; }

            string result = new StreamReader(e.Response.GetResponseStream() ?? throw e).ReadToEnd();
            if (string.IsNullOrEmpty(result)) { throw; }
            SendDownloadError(result, e);
        }
        catch (Exception)
        {

            throw;
        }
        return null;

    }

    /// <summary>
    /// Throws only when exceptionBase is a WebException or HttpRequestException. With no base or
    /// any other type, it builds the exception and returns without throwing.
    /// </summary>
    public void SendDownloadError(string errorMessage, Exception exceptionBase = null, string url = null)
    {
        dynamic? jsonMessage;
        try
        {
            // A body that does not fit BackEndError falls to BackEndError2, and then to an
            // "Unknown" wrapper around the raw text. jsonMessage is dynamic, so Message and Errors
            // are resolved at runtime for whichever type was produced.
            jsonMessage = JsonConvert.DeserializeObject<BackEndError>(errorMessage)!;
        }
        catch (Exception)
        {
            try
            {
                jsonMessage = JsonConvert.DeserializeObject<BackEndError2>(errorMessage)!;
            }
            catch
            {
                jsonMessage = new BackEndError() { Code = "Unknown", Message = errorMessage };
            }
        }
        Exception exception = null;
        string message = "";
        // Null happens when deserialization yields null, for example when the body is the JSON
        // literal null.
        if (jsonMessage == null)
            exception = new Exception("??? Error");
        else
        {
            if (jsonMessage is BackEndError)
            {
                // Only BackEndError details are gathered. Every value of every Errors entry is
                // joined with "\r", so ["required", "too long"] becomes "required\rtoo long\r".
                if (jsonMessage.Errors != null && jsonMessage.Errors.Count > 0)
                    foreach (var en in jsonMessage.Errors.Values)
                        foreach (var s in en)
                            message += s + "\r";
            }

            if (message != "")
                exception = new Exception(jsonMessage.Message + '\r' + message);
            else
                exception = new Exception(jsonMessage.Message);
        }
        if (url != null)
            exception.Source = url;
        if (exceptionBase != null)
        {

            if (exceptionBase is WebException webException)
            {
                // Passing the original Status and Response through lets callers still read the
                // HTTP status from the new exception.
                if (webException.Response != null)
                    throw new WebException(exception.Message, exception, webException.Status, webException.Response);
                else
                {
                    // Source is set on the outer exception as well, because the url was only set
                    // on the inner one.
                    WebException webException2 = new(exception.Message, exception);
                    if (url != null)
                        webException2.Source = url;
                    throw webException2;
                }
            }
            else if (exceptionBase is HttpRequestException)
            {
                HttpRequestException httpRequestException = new(exception.Message, exception);
                if (url != null)
                    httpRequestException.Source = url;
                throw httpRequestException;
            }
        }
    }

    public async Task<string> UseHttpClient(HttpClient httpClient, string url, HttpStatusCode caseOk = HttpStatusCode.OK)
    {
        _fc1Logger.Information(FC1LoggerForWhat.Elastic, "ReadDataFromMicroServices/UseHttpClient");
        try
        {
            HttpResponseMessage response = await httpClient.GetAsync(new Uri(url), CancellationToken.None);
            string responsString = await response.Content.ReadAsStringAsync();
            // HttpClient does not throw on error statuses, so the status is compared here. Passing
            // HttpRequestException makes SendDownloadError throw, so the null return is not
            // reached through it.
            if (response.StatusCode == caseOk)
                return responsString;
            else
            {
                if (!string.IsNullOrEmpty(responsString))
                    SendDownloadError(responsString, new HttpRequestException(), url);
                else
                    SendDownloadError($"{(int)response.StatusCode} - {response.ReasonPhrase}", new HttpRequestException(), url);
                return null;
            }
        }
        catch (Exception)
        {
            throw;
        }
    }

    public async Task<Stream> ReadHttpClientStream(HttpClient httpClient, string url, HttpStatusCode caseOk)
    {
        _fc1Logger.Information(FC1LoggerForWhat.Elastic, "ReadDataFromMicroServices/ReadHttpClientStream");
        try
        {
            HttpResponseMessage response = await httpClient.GetAsync(new Uri(url), CancellationToken.None);
            Stream responseStream = await response.Content.ReadAsStreamAsync();
            if (response.StatusCode == caseOk)
                return responseStream;
            else
            {
                // The body is read a second time as a string so it can become the error message.
                string responseString = await response.Content.ReadAsStringAsync();

                if (!string.IsNullOrEmpty(responseString))
                    SendDownloadError(responseString, new HttpRequestException(), url);
                else
                    SendDownloadError($"{(int)response.StatusCode} - {response.ReasonPhrase}", new HttpRequestException(), url);
                return null;
            }
        }
        catch (Exception)
        {
            throw;
        }
    }

    /// <summary>
    /// The caller owns the returned client and must dispose it. BaseAddress is set to the full url,
    /// the token header is added only when a token is given, and the timeout is ten minutes.
    /// </summary>
    public HttpClient CreateHttpClient(string url, string token)
    {
        _fc1Logger.Information(FC1LoggerForWhat.Elastic, "ReadDataFromMicroServices/CreateHttpClient");
        HttpClientHandler clientHandler = new()
        {
            PreAuthenticate = true,
            AllowAutoRedirect = true
        };

        HttpClient httpClient = new(clientHandler);
        httpClient.BaseAddress = new Uri(url);
        if (!string.IsNullOrEmpty(token))
            httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token);
        httpClient.Timeout = TimeSpan.FromMinutes(10);
        return httpClient;
    }

    /// <summary>
    /// Starts from the default name and then overwrites it with each translation whose locale
    /// matches. There is no break, so with two "fr" entries the second one wins.
    /// </summary>
    public T Localize<T>(ILocalizableDto dto, T obj, string locale) where T : ILocalizable
    {
        obj.LocalizedName = dto.Names.Default;
        foreach (TranslationDto element in dto.Names.Transations)
        {
            if (element.Locale == locale)
                obj.LocalizedName = element.Name;
        }
        return obj;
    }
}
