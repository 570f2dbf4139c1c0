/*
 * Declares the HTTP layer for service calls. Its calls build HttpWebRequest or HttpClient objects
 * with a token, run them against an expected HttpStatusCode, and read responses as strings or
 * streams. It also declares reporting download errors, localizing DTOs and reading typed lists
 * through GetDatasOffset.
 */
using ZENVERO.Models.Interfaces;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;

namespace ZENVERO.BusinessLogic.Services.Interfaces
{
    public interface IReadDataFromMicroServices
    {
        Task<string> GetDatas(string url, string token, string key);
        /// <summary>
        /// dto is optional and defaults to null.
        /// </summary>
        HttpWebRequest CreateWebRequest(string url, string method, string token, object dto = null);
        Task<string> UseWebResquest(HttpWebRequest request, HttpStatusCode caseOk);
        void SendDownloadError(string errorMessage, Exception exceptionBase = null, string url = null);
        /// <summary>
        /// caseOk defaults to OK here, while UseWebResquest and ReadHttpClientStream require it.
        /// </summary>
        Task<string> UseHttpClient(HttpClient httpClient, string url, HttpStatusCode caseOk = HttpStatusCode.OK);
        HttpClient CreateHttpClient(string url, string token);
        Task<Stream> ReadHttpClientStream(HttpClient httpClient, string url, HttpStatusCode caseOk);

        /// <summary>
        /// T must implement ILocalizable; the call takes an ILocalizableDto, the target object and
        /// a locale, and returns T.
        /// </summary>
        T Localize<T>(ILocalizableDto dto, T obj, string locale) where T : ILocalizable;

        Task<List<T>> GetDatasOffset<T>(string url, string token, string key, string method, object dto, HttpStatusCode caseOk);
    }
}
