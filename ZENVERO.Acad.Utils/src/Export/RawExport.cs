/*
 * Minimal export variant. PreExport changes layer states against the plugin prefix with its last
 * flag set to false, where DefaultExport passes true. The zone and sector steps do nothing, so no
 * hatch layer is toggled and no zone layout is refreshed.
 */
using Autodesk.AutoCAD.DatabaseServices;
using ZENVERO.Models.Models;

namespace ZENVERO.Acad.Utils.Export
{
    public class RawExport : DefaultExport
    {
        public RawExport(Database database, Transaction transaction, Zoning zoning) : base(database, transaction, zoning)
        { 
        }

        public override bool PreExport()
        {
            if (_transaction.GetObject(_database.LayerTableId, OpenMode.ForRead) is not LayerTable layertable)
                return false;

            foreach (ObjectId item in layertable) // Change Layers State
            {
                if (_transaction.GetObject(item, OpenMode.ForWrite) is not LayerTableRecord layerrecord)
                    continue;
                LayerUtils.SetLayerStatesTo(layerrecord, Constants.PluginLayerName, true, false);
            }
            return true;
        }

        public override void SectorProcess(Sector sector)
        {
        }

        public override bool ZoneProcess(Zone zone)
        {
            return true;
        }
    }
}
