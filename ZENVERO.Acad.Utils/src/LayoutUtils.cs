/*
 * Freezes layers per viewport so that a zone's layout viewport hides layers outside that zone.
 * Both public methods resolve a viewport id through DrawingUtils and open the Viewport for write.
 * They then hand it to RefreshFreezeLayersInLayout, which scans the layer table, gathers the
 * layers to freeze and applies them as viewport-only freezes. Layers that are not gathered keep
 * their state, and nothing here thaws a layer.
 */
using System;
using System.Linq;

using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using BELNOVIK.Switch.Utils.Extensions;
using ZENVERO.Models.Models;


namespace ZENVERO.Acad.Utils
{
    public static class LayoutUtils
    {

        public static void RefreshZoneLayout(Database database, Transaction transaction, Zone zone)
        {
            ObjectId vpObjectId = DrawingUtils.GetObjectId(database, zone.ViewportLayoutId);
            Viewport vp = transaction.GetObject(vpObjectId, OpenMode.ForWrite) as Viewport;

            // The cleaned name and the zone id are later compared against whole layer names.
            string zoneName = zone.Name.CleanFileNameAndAccents();
            RefreshFreezeLayersInLayout(database, transaction, vp, zoneName, zone.Id.ToString(), true);
        }


        static void RefreshFreezeLayersInLayout(Database database, Transaction transaction, Viewport vp, string name, string id, bool isZone)
        {
            ObjectIdCollection freezeCollection = new ObjectIdCollection();
            // get all layerTable
            if (transaction.GetObject(database.LayerTableId, OpenMode.ForRead) is LayerTable oLayerTable)
            {
                if (oLayerTable != null)
                {
                    foreach (ObjectId layerId in oLayerTable)
                    {
                        LayerTableRecord layer = transaction.GetObject(layerId, OpenMode.ForRead) as LayerTableRecord;
                        if (layer != null)
                        {
                            // Only names containing "ZENVERO-" or "ZONING" are candidates; every
                            // other layer is left untouched.
                            if (layer.Name.Contains("ZENVERO-") || layer.Name.Contains("ZONING"))
                            {
                                // For a zone with id 7, this keeps "ZENVERO-OutH-Zone-{name}-7",
                                // "ZENVERO-OutH-Zone-{name}" and any layer containing
                                // "ZENVERO-WorkH-Zone-". All other candidates are frozen,
                                // including the output layers of other zones.
                                if (isZone && (layer.Name != $"ZENVERO-OutH-Zone-{name}-{id}" && layer.Name != $"ZENVERO-OutH-Zone-{name}" && !layer.Name.Contains("ZENVERO-WorkH-Zone-")))
                                    freezeCollection.Add(layerId);
                            }
                        }
                    }
                }
            }

            // Skips the viewport call when no layer was gathered.
            if (freezeCollection.Count > 0)
            {
                vp.FreezeLayersInViewport(freezeCollection.GetEnumerator());
            }
        }

        public static void RefreshZoningLayout(Database database, Transaction transaction, Zoning zoning)
        {
            if (zoning.Sector != null)
            {
                // Refresh frozen layers of the sector viewport
                ObjectId vpObjectId = DrawingUtils.GetObjectId(database, zoning.Sector.ViewportId);

                // Sector viewports whose id does not resolve are skipped.
                if (vpObjectId != ObjectId.Null)
                {
                    Viewport vp = transaction.GetObject(vpObjectId, OpenMode.ForWrite) as Viewport;
                    RefreshFreezeLayersInLayout(database, transaction, vp, "", "", false);
                }
            }

            // Refresh frozen layers of the zones viewports
            foreach (Zone zone in zoning.Zones)
            {
                ObjectId vpObjectId = DrawingUtils.GetObjectId(database, zone.ViewportLayoutId);

                // Zone viewports whose id does not resolve are skipped.
                if (vpObjectId != ObjectId.Null)
                {
                    Viewport vp = transaction.GetObject(vpObjectId, OpenMode.ForWrite) as Viewport;
                    string zoneName = zone.Name.CleanFileNameAndAccents();
                    RefreshFreezeLayersInLayout(database, transaction, vp, zoneName, zone.Id.ToString(), true);
                }
            }
        }

    }
}
