/*
 * Declares asynchronous project document operations, each taking the caller's token: fetch by id,
 * fetch a folder by name, create or modify a document together with a local file and its MIME
 * type, and delete one.
 */
using System.IO;
using System.Threading.Tasks;
using ZENVERO.Models.Models;

namespace ZENVERO.BusinessLogic.Services.Interfaces
{
  public interface IFcDocumentService
  {
    Task<FcDocument> GetById(Project project, System.Guid id, string token);

    Task<FcDocument> GetFolderByName(Project project, string name, string token);

    Task<FcDocument> CreateDocumentSave(Project project, FcDocument doc, FileInfo file, string mimeType, string token);

    Task<FcDocument> ModifyDocumentSave(Project project, FcDocument doc, FileInfo file, string mimeType, string token);

    Task DeleteDocumentSave(Project project, FcDocument doc, string token);
  }
}
