/*
 * Exports a Zoning to a path through an IExport, either for its zones (with an optional filter) or
 * for one layout id.
 */
using Autodesk.AutoCAD.DatabaseServices;
using ZENVERO.Acad.Utils.Export;
using ZENVERO.Models.Models;

namespace ZENVERO.Acad.BusinessLogic.Services.Interfaces;

public interface IPlotService
{
    void Run(Zoning zoning, IExport export, string exportPath, bool withSector, List<Zone>? filter = null);
    void Run(Zoning zoning, IExport export, string exportPath, ObjectId layoutId);
}
