/*
 * Default export strategy that changes layer visibility in a drawing, working only through the
 * Database and Transaction given to its constructor. PreExport sets the state of every layer
 * against the plugin prefix and copies each zone's MText label into model space on the sector
 * layer. ZoneProcess hides each zone's work hatch layer and shows its outline hatch layer, then
 * refreshes one zone layout; SectorProcess applies the opposite states. The GetLayout overloads
 * open layouts for write in the same transaction, so every call must happen while that transaction
 * is open.
 */
using ZENVERO.Models.Models;
using Zoning = ZENVERO.Models.Models.Zoning;
using Autodesk.AutoCAD.DatabaseServices;

namespace ZENVERO.Acad.Utils.Export
{
    public class DefaultExport : IExport
    {

        public DefaultExport(Database database, Transaction transaction, Zoning zoning)
        {
            _database = database;
            _transaction = transaction;
            _zoning = zoning;
        }

        public virtual bool PreExport()
        {
            // Returns false without changing anything if the layer table cannot be opened as a
            // LayerTable.
            if (_transaction.GetObject(_database.LayerTableId, OpenMode.ForRead) is not LayerTable layertable)
                return false;
            foreach (ObjectId item in layertable) // Change Layers State
            {
                if (_transaction.GetObject(item, OpenMode.ForWrite) is not LayerTableRecord layerrecord)
                    continue;
                LayerUtils.SetLayerStatesTo(layerrecord, Constants.PluginLayerName, true, true);
            }

            BlockTableRecord sectors = (BlockTableRecord)_transaction.GetObject(SymbolUtilityServices.GetBlockModelSpaceId(_database), OpenMode.ForWrite);
            foreach (Zone zone in _zoning.Zones)//creates zone text copies in Sector Modelspace
            {
                var zoneObjectId = DrawingUtils.GetObjectId(_database, zone.TextId);
#pragma warning disable CS0618
                // Clone gives a new object that is not yet in the database; it is kept only after
                // AppendEntity and AddNewlyCreatedDBObject below. The direct cast throws if TextId
                // does not resolve to an MText.
                MText mText = (MText)((MText)_transaction.GetObject(zoneObjectId, OpenMode.ForRead)).Clone();
#pragma warning restore CS0618

                mText.Layer = Constants.SectorLayerName;

                sectors.AppendEntity(mText);
                _transaction.AddNewlyCreatedDBObject(mText, true);
            }
            return true;
        }

        /// <summary>
        /// The zone argument only picks the layout to refresh. The layer loop covers every zone in
        /// the zoning, so repeated calls end in the same layer states.
        /// </summary>
        public virtual bool ZoneProcess(Zone zone)
        {
            foreach (Zone zoneToEdit in _zoning.Zones)
            {
                Process(zoneToEdit);
            }
            LayoutUtils.RefreshZoneLayout(_database, _transaction, zone); //Refresh the FC-Layout layout
            return true;
        }

        /// <summary>
        /// Freezes the work hatch layer, turns it off and excludes it from plotting, then does the
        /// reverse for the outline hatch layer. Ids that do not open as a LayerTableRecord are
        /// skipped.
        /// </summary>
        private void Process(Zone zoneToEdit)
        {
            ObjectId objectId = DrawingUtils.GetObjectId(_database, zoneToEdit.WorkHatchLayerId);
            if (_transaction.GetObject(objectId, OpenMode.ForWrite) is LayerTableRecord _layer)
            {
                _layer.IsFrozen = true;
                _layer.IsOff = true;
                _layer.IsPlottable = false;
            }
            objectId = DrawingUtils.GetObjectId(_database, zoneToEdit.OutlineHatchLayerId);
            if (_transaction.GetObject(objectId, OpenMode.ForWrite) is LayerTableRecord layer)
            {
                layer.IsFrozen = false;
                layer.IsOff = false;
                layer.IsPlottable = true;
            }
        }

        /// <summary>
        /// Applies the reverse of Process to every zone, whatever the sector: work hatches are
        /// shown and plotted, outline hatches are frozen and hidden.
        /// </summary>
        public virtual void SectorProcess(Sector sector)
        {
            foreach (Zone zoneToEdit in _zoning.Zones)
            {
                ObjectId objectId = DrawingUtils.GetObjectId(_database, zoneToEdit.WorkHatchLayerId);
                if (_transaction.GetObject(objectId, OpenMode.ForWrite) is LayerTableRecord _layer)
                {
                    _layer.IsFrozen = false;
                    _layer.IsOff = false;
                    _layer.IsPlottable = true;
                }
                objectId = DrawingUtils.GetObjectId(_database, zoneToEdit.OutlineHatchLayerId);
                if (_transaction.GetObject(objectId, OpenMode.ForWrite) is LayerTableRecord layer)
                {
                    layer.IsFrozen = true;
                    layer.IsOff = true;
                    layer.IsPlottable = false;
                }
            }
        }

        public virtual bool PostExport()
        {
            return true;
        }

        /// <summary>
        /// The direct cast throws if the resolved id refers to something other than a Layout.
        /// </summary>
        public Layout GetLayout(Zone zone)
        {
            var layoutId = DrawingUtils.GetObjectId(_database, zone.LayoutId);
            return (Layout)_transaction.GetObject(layoutId, OpenMode.ForWrite);
        }

        public Layout GetLayout(Sector sector)
        {
            var layoutId = DrawingUtils.GetObjectId(_database, sector.LayoutId);
            return (Layout)_transaction.GetObject(layoutId, OpenMode.ForWrite);
        }

        public Layout GetLayout(ObjectId layoutId)
        {
            return (Layout)_transaction.GetObject(layoutId, OpenMode.ForWrite);
        }

        protected Database _database;
        protected Transaction _transaction;
        protected Zoning _zoning;
    }
}
