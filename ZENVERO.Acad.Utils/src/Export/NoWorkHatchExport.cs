/*
 * Export variant whose PreExport sets layer states like DefaultExport but copies no zone labels
 * into model space. Its SectorProcess walks every layer once and applies one state change to names
 * that start with the work hatch, outline hatch or zone layout prefix, instead of toggling each
 * zone's layers. ZoneProcess is inherited unchanged.
 */
using Autodesk.AutoCAD.DatabaseServices;
using ZENVERO.Models.Models;

namespace ZENVERO.Acad.Utils.Export
{
    public class NoWorkHatchExport : DefaultExport
    {
        public NoWorkHatchExport(Database database, Transaction transaction, Zoning zoning) : base(database, transaction, zoning)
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
                LayerUtils.SetLayerStatesTo(layerrecord, Constants.PluginLayerName, true, true);
            }
            return true;
        }

        public override void SectorProcess(Sector sector)
        {
            // This uses a direct cast, so an unexpected layer table object throws here instead of
            // returning false as PreExport does.
            LayerTable layertable = (LayerTable)_transaction.GetObject(_database.LayerTableId, OpenMode.ForRead);
            foreach (ObjectId item in layertable)
            {
                if (_transaction.GetObject(item, OpenMode.ForWrite) is not LayerTableRecord layerrecord)
                    continue;
                LayerUtils.SetLayerStatesTo(layerrecord, Constants.WorkHatchLayerName, true, false);
                LayerUtils.SetLayerStatesTo(layerrecord, Constants.OutlineHatchLayerName, true, false);
                LayerUtils.SetLayerStatesTo(layerrecord, Constants.ZoneLayoutName, true, false);
            }
        }
    }
}
