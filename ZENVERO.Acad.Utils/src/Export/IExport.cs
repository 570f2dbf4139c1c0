/*
 * Contract for an export strategy: setup, per-zone and per-sector layer changes, cleanup, and
 * layout lookup by zone, sector or id.
 */
using Autodesk.AutoCAD.DatabaseServices;
using ZENVERO.Models.Models;

namespace ZENVERO.Acad.Utils.Export
{
    public interface IExport
    {
        bool PreExport();
        bool ZoneProcess(Zone zone);
        bool PostExport();
        Layout GetLayout(Zone zone);
        Layout GetLayout(Sector sector);
        void SectorProcess(Sector sector);
        Layout GetLayout(ObjectId layoutId);
    }
}
