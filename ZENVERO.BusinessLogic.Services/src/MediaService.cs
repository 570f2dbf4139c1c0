/*
 * Moves media files between the local machine and the backend. Downloads are streamed over HTTP
 * into a cache path or a zoning folder. Uploads go either as one multipart form or, above maxSize,
 * through an init, append and finalize chunk sequence. GetPathInCache and IsInsideFolder build
 * download targets and reject names that resolve outside the cache folder. Downloads record the
 * written path on the MediaResource and can stamp the file's write time with UpdatedAt, which
 * GetImage later compares against to skip unchanged files. Uploads hash content with MD5 and map
 * the server's MediaResourceDto back through AutoMapper.
 */
using AutoMapper;
using ZENVERO.BusinessLogic.Services.Interfaces;
using BELNOVIK.Switch.Utils;
using ZENVERO.Models.Dtos;
using ZENVERO.Models.Dtos.Chunks;
using ZENVERO.Models.Models;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using ZENVERO.BusinessLogic.Utils.Helpers;
using Serilog.Core;

namespace ZENVERO.BusinessLogic.Services
{
    public class MediaService : IMediaService
    {
        private readonly IPluginContextService _pluginContextService;
        private readonly IMapper _mapper;
        private readonly IReadDataFromMicroServices _readDataFromMicroServices;
        private readonly IFC1Logger _fc1Logger;

        /// <summary>
        /// Size limit in bytes, 5242880 = 5 * 1024 * 1024. Files up to and including it are
        /// uploaded in one form; larger ones are split into chunks of exactly this many bytes,
        /// except the last.
        /// </summary>
        private int maxSize = 5242880;/// 5 * 1024 * 1024;

        public MediaService(IPluginContextService pluginContextService, IMapper mapper, IReadDataFromMicroServices readDataFromMicroServices, IFC1Logger fc1Logger)
        {
            _pluginContextService = pluginContextService;
            _mapper = mapper;
            _readDataFromMicroServices = readDataFromMicroServices;
            _fc1Logger = fc1Logger;
        }
        /// <summary>
        /// Maps only the four listed MIME types; any other value, including null, falls to the
        /// default and yields an empty extension.
        /// </summary>
        private string GetExtensionFromMimeType(string mimeType)
        {
            switch (mimeType)
            {
                case "application/acad": return ".dwg";
                case "application/pdf": return ".pdf";
                case "image/png": return ".png";
                case "image/jpeg": return ".jpg";
                default: return "";
            }
        }
        /// <summary>
        /// Builds the cache file path from newFileName and the extension derived from mimeType.
        /// Example: cache "C:\cache", subPath "img", newFileName "42" and mimeType "image/png" give
        /// "C:\cache\img\42.png", and the img folder is created if it does not exist yet.
        /// </summary>
        public string GetPathInCache(string newFileName, string fileName, string subPath, string mimeType)
        {
            // from mimeType
            var extension = GetExtensionFromMimeType(mimeType);
            var cachePath = _pluginContextService.GetCachePath();
            var baseFile = cachePath;
            // An empty subPath keeps files directly in the cache folder. Otherwise the combined
            // folder must stay under it, so a subPath such as "..\other" throws before any
            // directory is created.
            if (!string.IsNullOrEmpty(subPath))
            {
                baseFile = System.IO.Path.Combine(baseFile, subPath);
                if (!IsInsideFolder(cachePath, baseFile))
                {
                    throw new ArgumentException($"Sub path '{subPath}' is outside the cache folder", nameof(subPath));
                }
                if (!System.IO.Directory.Exists(baseFile))
                {
                    System.IO.Directory.CreateDirectory(baseFile);
                }
            }
            // Checking against baseFile also rejects a newFileName containing ".." or an absolute
            // path, because Path.Combine returns a rooted second argument unchanged and
            // GetFullPath resolves the ".." segments.
            fileName = System.IO.Path.ChangeExtension(System.IO.Path.Combine(baseFile, newFileName), extension);
            if (!IsInsideFolder(baseFile, fileName))
            {
                throw new ArgumentException($"File name '{newFileName}' is outside the cache folder", nameof(newFileName));
            }
            return fileName;
        }
        /// <summary>
        /// Resolves both paths with GetFullPath, so relative segments are collapsed before the
        /// prefix test; an empty folder means the current directory.
        /// </summary>
        private static bool IsInsideFolder(string folder, string path)
        {
            var root = System.IO.Path.GetFullPath(string.IsNullOrEmpty(folder) ? "." : folder);
            // The trailing separator makes the test match whole folder names: without it, root
            // "C:\cache" would also accept "C:\cache2\file".
            if (!root.EndsWith(System.IO.Path.DirectorySeparatorChar.ToString()) && !root.EndsWith(System.IO.Path.AltDirectorySeparatorChar.ToString()))
            {
                root += System.IO.Path.DirectorySeparatorChar;
            }
            var fullPath = System.IO.Path.GetFullPath(path);
            // The comparison ignores case, so "C:\Cache\a.png" counts as inside "C:\cache".
            return fullPath.StartsWith(root, StringComparison.OrdinalIgnoreCase);
        }
        /// <summary>
        /// Only webMd5 is lowercased before the ordinal equality test, so a match depends on
        /// Md5Utils.ComputeMd5 producing lowercase hex.
        /// </summary>
        private bool TestMd5(string cacheFileName, string webMd5)
        {
            var localMd5 = Md5Utils.ComputeMd5(cacheFileName);
            return localMd5 == webMd5.ToLowerInvariant();
        }
        /// <summary>
        /// Downloads mediaResource.Url into fileName, or into the path from GetPathInCache when
        /// fileName is empty. With overwriteOnlyIfNewest, an existing file whose last write time is
        /// not older than UpdatedAt is reused without a request. With noErrorReturn true, a
        /// download failure is logged and swallowed; with false, it is rethrown.
        /// </summary>
        public async Task GetImage(MediaResource mediaResource, string bearer, string fileName = "", bool noErrorReturn = true, bool overwriteOnlyIfNewest = false, string subPath = "", bool ForceUpdateDate = true, string quality = "")
        {
            _fc1Logger.Information(FC1LoggerForWhat.Elastic,$"MediaService/GetImage for {mediaResource.Id} to {fileName} with {overwriteOnlyIfNewest}", Array.Empty<string>());
            // quality is appended as raw text to the URL, so it must already carry any separator
            // the server expects; the default empty string leaves the URL unchanged.
            var url = mediaResource.Url + quality;
            
            if (string.IsNullOrEmpty(fileName))
            {
                fileName = GetPathInCache(mediaResource.Id, mediaResource.FileName, subPath, mediaResource.MimeType);
                _fc1Logger.Information(FC1LoggerForWhat.Elastic,$"MediaService/GetImage for {mediaResource.Id} new filename is {fileName}", Array.Empty<string>());
            }

            if (overwriteOnlyIfNewest)
            {
                if (System.IO.File.Exists(fileName))
                {
                    var dateTime = System.IO.File.GetLastWriteTime(fileName);
                    // Example: with UpdatedAt at 10:00, a file last written at 10:00 or later
                    // means no download. Because ForceUpdateDate stamps downloaded files with
                    // exactly UpdatedAt, a file fetched earlier passes this test until the
                    // resource's UpdatedAt moves forward.
                    if (dateTime >= mediaResource.UpdatedAt)
                    {
                        mediaResource.DownloadedPath = fileName;
                        _fc1Logger.Information(FC1LoggerForWhat.Elastic,$"MediaService/GetImage for {mediaResource.Id} to {fileName} file exist & is ok", Array.Empty<string>());
                        return;
                    }
                }
            }
            var cancellationToken = CancellationToken.None;
            using (var httpClient = _readDataFromMicroServices.CreateHttpClient(url, bearer))
            {
                try
                {
                    var stream = await _readDataFromMicroServices.ReadHttpClientStream(httpClient, url, HttpStatusCode.OK);
                    using (var fileStream = System.IO.File.Create(fileName))
                    {
                        // The buffer is sized to the resource's BytesSize, so each read takes at
                        // most that many bytes; a longer stream is still copied over several
                        // passes of the loop.
                        var buffer = new byte[mediaResource.BytesSize];
                        int n;
                        while ((n = await stream.ReadAsync(buffer, 0, buffer.Length, cancellationToken)) > 0)
                        {
                            await fileStream.WriteAsync(buffer, 0, n, cancellationToken);
                        }
                        buffer = null;
                        fileStream.Close();
                        // The write time is set only after Close, so bytes flushed when the stream
                        // closes do not replace the stamped time.
                        if (ForceUpdateDate)
                        {
                            System.IO.File.SetLastWriteTime(fileName, mediaResource.UpdatedAt);
                        }
                        stream.Dispose();
                    }
                    _fc1Logger.Information(FC1LoggerForWhat.Elastic,$"MediaService/GetImage for {mediaResource.Id} to {fileName} -> ok", Array.Empty<string>());
                }
                catch (Exception ex)
                {
                    // noErrorReturn decides whether the failure reaches the caller. When it is
                    // rethrown, the assignment of DownloadedPath below is never reached.
                    if (!noErrorReturn)
                    {
                        throw;
                    }
                    else
                    {
                        _fc1Logger.Error(FC1LoggerForWhat.Elastic,ex, "MediaService/GetImage", Array.Empty<string>());
                    }
                }
            }
            // Reached both after success and after a logged, swallowed failure; in both cases
            // DownloadedPath is set to fileName.
            mediaResource.DownloadedPath = fileName;
        }
        /// <summary>
        /// Downloads a zoning archive to folderPath\zoning.zip, replacing any earlier copy, then
        /// extracts it into the same folder. Unlike GetImage, there is no cache path, no freshness
        /// check and no error swallowing: every failure propagates to the caller.
        /// </summary>
        public async Task GetZoning(MediaResource mediaResource, string bearer, string folderPath)
        {
            _fc1Logger.Information(FC1LoggerForWhat.Elastic,$"MediaService/GetZoning id={mediaResource.Id} for {folderPath}", Array.Empty<string>());
            var zipPath = System.IO.Path.Combine(folderPath,"zoning.zip");
            var url = mediaResource.Url;
            var cancellationToken = CancellationToken.None;
            using (var httpClient = _readDataFromMicroServices.CreateHttpClient(url, bearer))
            {
                try
                {
                    var stream = await _readDataFromMicroServices.ReadHttpClientStream(httpClient, url, HttpStatusCode.OK);
                    using (var fileStream = System.IO.File.Create(zipPath))
                    {
                        var buffer = new byte[mediaResource.BytesSize];
                        int n;
                        while ((n = await stream.ReadAsync(buffer, 0, buffer.Length, cancellationToken)) > 0)
                        {
                            await fileStream.WriteAsync(buffer, 0, n, cancellationToken);
                        }
                        buffer = null;
                        fileStream.Close();
                    }
                    stream.Dispose();
                    _fc1Logger.Information(FC1LoggerForWhat.Elastic,$"MediaService/GetZoning id={mediaResource.Id} for {folderPath} --> ok", Array.Empty<string>());
                }
                catch
                {
                    throw;
                }
            }
            mediaResource.DownloadedPath = zipPath;
            // Stamped after the using block has closed the file, so the write time reflects
            // UpdatedAt rather than the moment the last bytes were flushed.
            System.IO.File.SetLastWriteTime(zipPath, mediaResource.UpdatedAt);
            _fc1Logger.Information(FC1LoggerForWhat.Elastic,"MediaService/GetImage extract zip content for "+ zipPath, Array.Empty<string>());
            // Extraction runs only after a successful download, since any earlier exception leaves
            // the method.
            ZipFileUtils.ExtractZipFileToDirectory(zipPath, folderPath,Encoding.UTF8, true, true);
        }
        /// <summary>
        /// Hashes only the first size bytes, which lets the chunk loop reuse a full-size buffer for
        /// a shorter final chunk. BitConverter yields "AB-CD-...", so removing the dashes and
        /// lowercasing gives 32 lowercase hex characters.
        /// </summary>
        private string GetMd5(byte[] fileBytes,int size)
        {
            using (var md5 = System.Security.Cryptography.MD5.Create())
            {
                md5.TransformFinalBlock(fileBytes, 0, size);
                return BitConverter.ToString(md5.Hash).Replace("-", "").ToLowerInvariant();
            }
        }
        /// <summary>
        /// Copies the raw bytes of the whole file into memory. The StreamReader is only used for
        /// its BaseStream, so no text decoding happens. FileShare.ReadWrite lets the file be read
        /// while another handle has it open for writing.
        /// </summary>
        private byte[] readFile(string filePath)
        {
            using (var fs = new System.IO.FileStream(filePath, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.ReadWrite))
            {
                using (var streamReader = new System.IO.StreamReader(fs))
                {
                    byte[] fileContent = null;
                    using (var ms = new System.IO.MemoryStream())
                    {
                        streamReader.BaseStream.CopyTo(ms);
                        fileContent = ms.ToArray();
                    }
                    return fileContent;
                }
            }
        }
        /// <summary>
        /// Reads the whole file once to hash it and measure its size, then picks the upload route.
        /// The MD5 passed on is of the complete file in both routes.
        /// </summary>
        public async Task<MediaResource> SendMedia(string projectId, string filePath, string mimeType, string bearer)
        {
            _fc1Logger.Information(FC1LoggerForWhat.Elastic,$"MediaService/SendMedia for {filePath}", Array.Empty<string>());
            var fileName = System.IO.Path.GetFileName(filePath);
            var data = readFile(filePath);
            var md5=GetMd5(data, data.Length);
            var fileSize = data.Length;
            // Example: a 5242880-byte file goes through SendMediaFull with the bytes already in
            // memory. A 5242881-byte file goes to SendMediaChunk, which reopens the file from
            // filePath and reads it again in pieces.
            if (fileSize <= maxSize)
            {
                return await SendMediaFull(projectId, bearer, data, fileSize, md5, fileName, mimeType);
            }
            return await SendMediaChunk(projectId, bearer, filePath, fileSize, md5, fileName, mimeType);
        }
        /// <summary>
        /// Posts the whole file as one multipart form to the full-upload endpoint and expects 201
        /// Created with a MediaResourceDto body. Network-level failures are retried; any other
        /// failure is logged and rethrown at once.
        /// </summary>
        private async Task<MediaResource> SendMediaFull(string projectId, string bearer, byte[] fileBytes, int fileSize, string md5, string fileName, string mimeType)
        {
            _fc1Logger.Information(FC1LoggerForWhat.Elastic,$"MediaService/SendMediaFull for {fileName}", Array.Empty<string>());
            var url = string.Format(_pluginContextService.GetApiEndPoint("apiUploadMediaFullEndPoint"), projectId);
            using (var httpClient = _readDataFromMicroServices.CreateHttpClient(url, bearer))
            {
                // The form is built once, outside the loop, so every retry posts the same form
                // object.
                var form = CreateCreationForm( mimeType, fileBytes,  fileSize, fileName, md5, Guid.NewGuid().ToString());
                const int maxRetries = 3;
                var attempt = 0;

                while (true)
                {
                    try
                    {
                        using (var response = await httpClient.PostAsync(url, form, CancellationToken.None)
                                   .ConfigureAwait(false))
                        {
                            if (response.StatusCode == HttpStatusCode.Created)
                            {
                                var mediaDto = JsonConvert.DeserializeObject<MediaResourceDto>(
                                    await response.Content.ReadAsStringAsync());
                                var mediaReturn = _mapper.Map<MediaResource>(mediaDto);
                                response.Dispose();
                                _fc1Logger.Information(FC1LoggerForWhat.Elastic,"MediaService/SendMediaFull result=" +mediaReturn.Id, Array.Empty<string>());
                                return mediaReturn;
                            }
                            else
                            {
                                // Any status other than 201 ends here. The body is read as a
                                // BackEndError and its Message becomes the exception text, or
                                // ReasonPhrase when the body deserializes to null. These are plain
                                // Exceptions, so the last catch logs and rethrows them without
                                // retrying.
                                var errorBack = JsonConvert.DeserializeObject<BackEndError>(await response.Content.ReadAsStringAsync());
                                if (errorBack == null)
                                {
                                    throw new Exception(response.ReasonPhrase);
                                }
                                throw new Exception(errorBack.Message);
                            }
                        }
                    }
                    // RETRY
                    catch (System.IO.IOException ex) when (ex.InnerException is SocketException)
                    {
                        // Only socket-caused IOExceptions and HttpRequestExceptions are retried.
                        // The counter starts at 0 and is incremented before the test, so failures
                        // one and two wait one second and retry, and the third rethrows: at most
                        // three posts in all. The logged count is the value before incrementing:
                        // 0/3, then 1/3, then 2/3.
                        _fc1Logger.Warning(FC1LoggerForWhat.All,$"Retry {attempt}/{maxRetries} for {fileName} after network error: {ex.Message}", Array.Empty<string>());
                        if (++attempt >= maxRetries)
                            throw;

                        await Task.Delay(TimeSpan.FromSeconds(1));
                    }
                    catch (HttpRequestException httpEx)
                    {
                        _fc1Logger.Warning(FC1LoggerForWhat.All,$"Retry {attempt}/{maxRetries} for {fileName} after HTTP error: {httpEx.Message}", Array.Empty<string>());
                        if (++attempt >= maxRetries)
                            throw;

                        await Task.Delay(TimeSpan.FromSeconds(1));
                    }
                    catch (Exception ex)
                    {
                        // Also receives JSON errors from reading the response, and the exceptions
                        // thrown above for non-201 statuses.
                        _fc1Logger.Warning(FC1LoggerForWhat.All,"upload error for " + fileName + $" after error: {ex.Message}", Array.Empty<string>());
                        throw;
                    }
                }
            }
        }

        /// <summary>
        /// Uploads in three steps. An init POST announces total size, whole-file MD5, name and MIME
        /// type, and returns a ChunkId and MediaId. A series of multipart posts of at most maxSize
        /// bytes each goes to the append endpoint. A finalize POST carries the ChunkId, must answer
        /// 201 and returns the created media. The order is required because the append and end URLs
        /// are formatted with the MediaId from init.
        /// </summary>
        private async Task<MediaResource> SendMediaChunk(string projectId, string token, string filePath, int fileSize, string md5, string fileName, string mimeType)
        {
            _fc1Logger.Information(FC1LoggerForWhat.Elastic,$"MediaService/SendMediaChunk for {fileName}", Array.Empty<string>());
            var url = string.Format(_pluginContextService.GetApiEndPoint("apiUploadMediaChunkInitEndPoint"), projectId);
            var mediaInitialize = new ChunkInitializeDto
            {
                TotalBytes = fileSize,
                MD5 = md5,
                FileName = fileName,
                MimeType = mimeType
            };
            _fc1Logger.Information(FC1LoggerForWhat.Elastic,$"MediaService/SendMediaChunk Init for {fileName}", Array.Empty<string>());
            // UseWebResquest is asked for status 200 here, while the finalize call below expects
            // 201.
            var request = _readDataFromMicroServices.CreateWebRequest(url, "POST", token, mediaInitialize);
            var dataReturn = await _readDataFromMicroServices.UseWebResquest(request, HttpStatusCode.OK);
            var dtoReturn = JsonConvert.DeserializeObject<ChunkInitializeReturnDto>(dataReturn);
            _fc1Logger.Information(FC1LoggerForWhat.Elastic,$"MediaService/SendMediaChunk Init return {dtoReturn.ChunkId}", Array.Empty<string>());
            {//Send File
                url = string.Format(_pluginContextService.GetApiEndPoint("apiUploadMediaChunkAppendEndPoint"), projectId, dtoReturn.MediaId);
                var client = _readDataFromMicroServices.CreateHttpClient(url, token);
                var stream = System.IO.File.Open(filePath, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.ReadWrite);
                // offset only feeds the log line and advances by maxSize per posted chunk. segment
                // counts from 1 and is sent as segment_index.
                var offset = 0;
                var segment = 0;
                bool isLast = false;
                while (!isLast)
                {
                    _fc1Logger.Information(FC1LoggerForWhat.Elastic,$"MediaService/SendMediaChunk Send chunk offset={offset}", Array.Empty<string>());
                    segment++;
                    var bytes = new byte[maxSize];
                    var bytesRead = await stream.ReadAsync(bytes, 0, maxSize);
                    // Example with maxSize 5242880: a 12582912-byte file is read as 5242880,
                    // 5242880 and 2097152 bytes, and the short third read marks it last. For a
                    // 10485760-byte file, the second full read leaves Position equal to Length, so
                    // that chunk is flagged last and no empty chunk follows.
                    isLast = (bytesRead != maxSize) || stream.Position == stream.Length;
                    if (bytesRead > 0)
                    {
                        // From here on, md5 holds the hash of this chunk's bytesRead bytes; the
                        // whole-file hash was already sent with the init request.
                        md5 = GetMd5(bytes, bytesRead);
                        var form = CreateChunkForm(segment,dtoReturn.ChunkId, bytes,bytesRead, md5, isLast, fileName);
                        try
                        {
                            using (var response = await client.PostAsync(url, form, CancellationToken.None).ConfigureAwait(false))
                            {
                                // Both 200 and 204 count as success for an appended chunk. Other
                                // statuses pass the response body to SendDownloadError, and the
                                // loop then moves to the next chunk unless that call throws.
                                if (response.StatusCode != HttpStatusCode.OK && response.StatusCode != HttpStatusCode.NoContent)
                                {
                                    var sError = await response.Content.ReadAsStringAsync();
                                    _readDataFromMicroServices.SendDownloadError(sError, new HttpRequestException(), url);
                                }
                                _fc1Logger.Information(FC1LoggerForWhat.Elastic,"MediaService/SendMediaChunk Send chunk result = ok", Array.Empty<string>());

                            }
                        }
                        catch (Exception)
                        {
                            throw;
                        }
                        offset += maxSize;
                    }
                }
                client.Dispose();
                stream.Close();
            }
            _fc1Logger.Information(FC1LoggerForWhat.Elastic,$"MediaService/SendMediaChunk Terminate chunkId={dtoReturn.ChunkId}", Array.Empty<string>());
            // The end URL uses the same projectId and MediaId as the append URL.
            url = string.Format(_pluginContextService.GetApiEndPoint("apiUploadMediaChunkEndEndPoint"), projectId, dtoReturn.MediaId);
            var finishChunk = new ChunkFinalizeDto
            {
                ChunkId = dtoReturn.ChunkId
            };
            var requestFinalize = _readDataFromMicroServices.CreateWebRequest(url, "POST", token, finishChunk);
            dataReturn = await _readDataFromMicroServices.UseWebResquest(requestFinalize, HttpStatusCode.Created);
            // The finalize response, not the init one, supplies the MediaResource returned to the
            // caller.
            var mediaDto = JsonConvert.DeserializeObject<MediaResourceDto>(dataReturn);
            var mediaReturn = _mapper.Map<MediaResource>(mediaDto);
            _fc1Logger.Information(FC1LoggerForWhat.Elastic,$"MediaService/SendMediaChunk Result={mediaReturn.Id}", Array.Empty<string>());
            return mediaReturn;
        }
        /// <summary>
        /// Builds the single-upload form: four text fields, plus the file bytes as part "stream"
        /// carrying name as its file name. size is written as a decimal string, for example
        /// "1048576".
        /// </summary>
        private MultipartFormDataContent CreateCreationForm(string mimeType, byte[] content, int size, string name, string md5Value, string guid)
        {
            var multipartFormData = new MultipartFormDataContent
            {
                { new StringContent(mimeType) ,  "mime_type"},
                { new StringContent(name) ,  "file_name" },
                { new StringContent(md5Value) , "md5" },
                { new StringContent(size.ToString()) , "size" },
                { new StreamContent(new System.IO.MemoryStream(content)) , "stream", name }
             };
            return multipartFormData;
        }
        /// <summary>
        /// last_chunk comes from bool.ToString, so the server receives "True" or "False" with a
        /// capital letter.
        /// </summary>
        private MultipartFormDataContent CreateChunkForm(int segment, string chunkId, byte[] content,int contentSize, string md5, bool isLast, string name)
        {
            var multipartFormData = new MultipartFormDataContent
                                        {
                                            { new StringContent(segment.ToString()) , "segment_index"},
                                            { new StringContent(chunkId) , "chunk_id" },
                                            { new StringContent(md5) , "md5" },
                                            { new StringContent(isLast.ToString()) , "last_chunk" }
                                 };
            // The MemoryStream covers only the first contentSize bytes, so a short final chunk
            // does not send the unused tail of the maxSize buffer.
            var ms = new System.IO.MemoryStream(content, 0, contentSize);
            multipartFormData.Add(new StreamContent(ms), "stream", name);
            return multipartFormData;
        }
    }
}
