/*
 * Declares media transfer with a bearer token: downloading images and zoning data, uploading a
 * file to a project, and computing a path in the cache.
 */
using ZENVERO.Models.Models;
using System.Threading.Tasks;

namespace ZENVERO.BusinessLogic.Services.Interfaces
{
    public interface IMediaService
    {
        /// <summary>
        /// Every parameter after bearer is optional: the strings default to empty, noErrorReturn
        /// and ForceUpdateDate to true, and overwriteOnlyIfNewest to false.
        /// </summary>
        Task GetImage(MediaResource mediaResource, string bearer, string fileName = "", bool noErrorReturn = true, bool overwriteOnlyIfNewest = false, string subPath = "", bool ForceUpdateDate = true, string quality = "");
        Task GetZoning(MediaResource mediaResource, string bearer, string folderPath);
        string GetPathInCache(string newFileName, string fileName, string subPath, string mimeType);
        Task<MediaResource> SendMedia(string projectId, string fileName, string mimeType, string bearer);
    }
}
