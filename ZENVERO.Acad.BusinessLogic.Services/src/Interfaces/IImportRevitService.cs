/*
 * Imports a JSON file into an open document for a named level and sector. ImportRevit returns a
 * list of RevitImportError items, and ScanJson returns a list of strings.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using ZENVERO.Models.Models;

namespace ZENVERO.Acad.BusinessLogic.Services.Interfaces;

public interface IImportRevitService
{
    List<RevitImportError> ImportRevit(Document document, string jsonFileName, string revitLevelName, string revitSectorName, Zoning zoning);
    void ImportRevitCleanXRef(Document document, string jsonFileName, string revitLevelName, string revitSectorName);
    List<string> ScanJson(string jsonFileName);
}
