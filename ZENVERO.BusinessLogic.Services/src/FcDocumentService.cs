/*
 * Creates, reads, searches and updates project documents through a remote document service. Each
 * method fills the project id, and sometimes a document id, into a configured endpoint template
 * and builds a request with CreateWebRequest. It sends the request with UseWebResquest expecting
 * 200 OK, then deserializes the reply and maps it to FcDocument with AutoMapper. Create and modify
 * first upload an optional file through the media service and attach the returned media as the
 * document source. Only GetById catches failures, logging them and returning null; the other calls
 * let exceptions reach the caller, and deletion is not supported.
 */
using AutoMapper;
using ZENVERO.BusinessLogic.Services.Interfaces;
using ZENVERO.Models.Dtos;
using ZENVERO.Models.Dtos.Requests;
using ZENVERO.Models.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Net;
using System.Net.Http.Headers;

namespace ZENVERO.BusinessLogic.Services
{

    public class FcDocumentService : IFcDocumentService
    {
        private readonly IMapper _mapper;
        private readonly IPluginContextService _pluginContextService;
        private readonly ILoginService _loginService;
        private readonly IMediaService _mediaService;
        private readonly IReadDataFromMicroServices _readDataFromMicroServices;
        private readonly IFC1Logger _fc1Logger;

        public FcDocumentService(IMapper mapper, IPluginContextService pluginContextService, ILoginService loginService, IMediaService mediaService, IReadDataFromMicroServices readDataFromMicroServices, IFC1Logger fc1Logger)
        {
            _mediaService = mediaService;
            _mapper = mapper;
            _pluginContextService = pluginContextService;
            _loginService = loginService;
            _readDataFromMicroServices = readDataFromMicroServices;
            _fc1Logger = fc1Logger;
        }


        /// <summary>
        /// Sends the caller-chosen doc.Id, name and type to the create endpoint; the returned
        /// document is the server's mapped reply, not the instance passed in.
        /// </summary>
        public async Task<FcDocument> CreateDocumentSave(Project project, FcDocument doc, FileInfo file, string mimeType, string token)
        {
            _fc1Logger.Information(FC1LoggerForWhat.Elastic, "FcDocumentService/CreateDocumentSave", doc.Name, doc.Id.ToString(), doc.Type.ToString(), file?.FullName);
            var projectId = project.Id;
            var url = string.Format(_pluginContextService.GetApiEndPoint("apiCreateDocChunkEndPoint"), projectId);

            var dto = new DocumentCreationDto {Id = doc.Id.ToString(), Name = doc.Name, Type = doc.Type };
            // ParentId is set only when the document has a parent, so a root document leaves the
            // DTO field at its default.
            if (doc.ParentId != null)
                dto.ParentId = doc.ParentId.ToString();
            // The file is uploaded before the document request, so if that request fails the media
            // has already been sent; the media id serves as both Id and RootId, labelled with the
            // document name.
            if (file != null)
            {
                var media = await _mediaService.SendMedia(projectId, file.FullName, mimeType, token);
                dto.Source = new MediaAttachDto { Id = media.Id, Label = doc.Name, RootId = media.Id };
            }
            
            var httpWebRequest = _readDataFromMicroServices.CreateWebRequest(url, "POST", token, dto);
            
            var dtoRetour = JsonConvert.DeserializeObject<FcDocumentDto>(await _readDataFromMicroServices.UseWebResquest(httpWebRequest, HttpStatusCode.OK));
            var resultDoc = _mapper.Map<FcDocument>(dtoRetour);
            _fc1Logger.Information(FC1LoggerForWhat.Elastic, "FcDocumentService/CreateDocumentSave result=" + resultDoc.Id);
            return resultDoc;
        }

        public async Task<FcDocument> GetById(Project project, Guid id, string token)
        {
            _fc1Logger.Information(FC1LoggerForWhat.Elastic, "FcDocumentService/GetById id=" + id);
            var projectId = project.Id;
            // The document id is passed twice, as format arguments 1 and 2, after the project id.
            var url = string.Format(_pluginContextService.GetApiEndPoint("apiGetDocEndPoint"), projectId, id, id);
            // The request is built outside the try, so a failure here still propagates; only
            // sending, parsing and mapping errors become a null result.
            var httpWebRequest = _readDataFromMicroServices.CreateWebRequest(url, "GET", token, null);
            
            try
            {
                var dtoRetour = JsonConvert.DeserializeObject<FcDocumentDto>(await _readDataFromMicroServices.UseWebResquest(httpWebRequest, HttpStatusCode.OK));
                var resultDoc = _mapper.Map<FcDocument>(dtoRetour);
                _fc1Logger.Information(FC1LoggerForWhat.Elastic, "FcDocumentService/GetById result=" + resultDoc.Id);
                return resultDoc;
            }
            catch (Exception ex)
            {
                _fc1Logger.Error(FC1LoggerForWhat.Elastic, ex, "FcDocumentService/GetById");
                return null;
            }
        }

        public async Task<FcDocument> GetFolderByName(Project project, string name, string token)
        {
            _fc1Logger.Information(FC1LoggerForWhat.Elastic, "FcDocumentService/GetFolderByName search=" + name);
            List<FcDocument> result = new List<FcDocument>();
            var projectId = project.Id;
            var url = string.Format(_pluginContextService.GetApiEndPoint("apiSearchDocEndPoint"), projectId);
            // The search filter carries only the name, with ParentId left null.
            var dto = new FcDocumentFilterDto();
            dto.Name = name;
            dto.ParentId = null;

            var httpWebRequest = _readDataFromMicroServices.CreateWebRequest(url, "POST", token, dto);

            var jsonResult = await _readDataFromMicroServices.UseWebResquest(httpWebRequest, HttpStatusCode.OK);
            
            // The response is an object whose "documents" array is turned back into text and
            // deserialized as the DTO list.
            JObject jsonObject = JsonConvert.DeserializeObject<JObject>(jsonResult);
            var dtoTab = JsonConvert.DeserializeObject<List<FcDocumentDto>>(jsonObject["documents"].ToString());

            // Transforme les document dtos en documents de façon unitaire, en utilisant l'AutoMapper
            result = dtoTab.Select(e => _mapper.Map<FcDocument>(e)).Where(o => o.Enabled == true).ToList();
            // On prend le premier element 
            if(result.Any())
            {
                _fc1Logger.Information(FC1LoggerForWhat.Elastic, "FcDocumentService/GetFolderByName result=" + result.FirstOrDefault().Id);
            }
            // Disabled matches are removed after mapping; the first enabled match in the service's
            // order is returned, or null when there is none.
            return result.FirstOrDefault();


            
        }

        /// <summary>
        /// Updates an existing document by PUT to an endpoint built from the project id and doc.Id;
        /// unlike creation, the body carries no id or type, only name, parent and optional source.
        /// </summary>
        public async Task<FcDocument> ModifyDocumentSave(Project project, FcDocument doc, FileInfo file, string mimeType, string token)
        {
            _fc1Logger.Information(FC1LoggerForWhat.Elastic, "FcDocumentService/ModifyDocumentSave for " + doc.Id, file?.FullName);
            var projectId = project.Id;
            var url = string.Format(_pluginContextService.GetApiEndPoint("apiModifyDocChunkEndPoint"), projectId, doc.Id);

            var dto = new DocumentUploadDto { Name = doc.Name};
            if (doc.ParentId != null)
                dto.ParentId = doc.ParentId.ToString();
            // Without a file no Source is set, so only name and parent go in the body.
            if (file != null)
            {
                var media = await _mediaService.SendMedia(projectId, file.FullName, mimeType, token);
                dto.Source = new MediaAttachDto { Id = media.Id, Label = doc.Name, RootId = media.Id };
            }

            var httpWebRequest = _readDataFromMicroServices.CreateWebRequest(url, "PUT", token, dto);
            
            var dtoRetour = JsonConvert.DeserializeObject<FcDocumentDto>(await _readDataFromMicroServices.UseWebResquest(httpWebRequest, HttpStatusCode.OK));
            var resultDoc = _mapper.Map<FcDocument>(dtoRetour);
            _fc1Logger.Information(FC1LoggerForWhat.Elastic, "FcDocumentService/ModifyDocumentSave result=" + resultDoc.Id);
            return resultDoc;
        }

        public Task DeleteDocumentSave(Project project, FcDocument doc, string token)
        {
            // The method is not async, so the exception is thrown directly at the call instead of
            // being carried by a returned task.
            throw new NotSupportedException();
        }
    }
}
