/*
 * Adds a watermark to a block table record within the caller's open transaction.
 */
using Autodesk.AutoCAD.DatabaseServices;

namespace ZENVERO.Acad.BusinessLogic.Services.Interfaces;

public interface ILayoutService
{
    void AddWatermark(Database database, Transaction transaction, BlockTableRecord blockTableRecord);
}
