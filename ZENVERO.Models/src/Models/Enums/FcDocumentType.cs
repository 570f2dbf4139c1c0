/*
 * Document is 0 and Folder is 1; no converter is attached here, so their JSON form depends on the
 * serializer settings.
 */
namespace ZENVERO.Models.Models.Enums
{
  public enum FcDocumentType
  {
    Document,
    Folder
  }
}
