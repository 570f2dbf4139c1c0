/*
 * Imports from a folder whose path is given as one string.
 */
namespace ZENVERO.Acad.BusinessLogic.Services.Interfaces;

public interface IImportClassiqService
{
    void Import(string classiqFolder);
}
