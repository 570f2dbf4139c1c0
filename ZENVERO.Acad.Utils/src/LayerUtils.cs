using System;
using System.Linq;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using ZENVERO.Models.Models;
using Autodesk.AutoCAD.Colors;



namespace ZENVERO.Acad.Utils

{
    public static class LayerUtils
    {
        /// <summary>
        /// Sets the current layer of a Database
        /// </summary>
        /// <param name="database">Database</param>
        /// <param name="transaction">Transaction</param>
        /// <param name="layer">Layer</param>
        public static void SetCurrentLayer(Database database,
            Transaction transaction,
             string layer)
        {
            // set current
            if (transaction.GetObject(database.LayerTableId, OpenMode.ForRead) is LayerTable oLayerTable)
            {
                // If the layer name is absent, nothing changes and no error is raised.
                if (oLayerTable != null && oLayerTable.Has(layer))
                {
                    // Set Current
                    database.Clayer = oLayerTable[layer];
                }
            }
        }

        /// <summary>
        /// Create a layer if does not exist
        /// </summary>
        /// <param name="database">DataBase</param>
        /// <param name="transaction">Transaction</param>
        /// <param name="layerName">Layer name</param>
        /// <returns>ObjectId of the layer</returns>
        public static ObjectId CreateLayer(Database database,
            Transaction transaction,
            string layerName,
            bool isOff = false,
            bool isPlottable = true,
            Color color = null,
            bool isLocked = false)
        {
            LayerTable oLayerTable = (LayerTable)transaction.GetObject(database.LayerTableId, OpenMode.ForRead);
            // An existing layer is returned as it is. isOff, isPlottable, color and isLocked are
            // applied only to a newly created record.
            if (!oLayerTable.Has(layerName))
            {
                LayerTableRecord oLayerRecord = new LayerTableRecord();

                oLayerRecord.Name = layerName;
                oLayerRecord.IsOff = isOff;
                oLayerRecord.IsPlottable = isPlottable;
                oLayerRecord.IsLocked = isLocked;
                if (color != null)
                {
                    oLayerRecord.Color = color;
                }

                // The table is opened for read above and raised to write only when a record has to
                // be added.
                if (!oLayerTable.IsWriteEnabled) oLayerTable.UpgradeOpen();
                oLayerTable.Add(oLayerRecord);
                // The record must be added to the table before it is registered with the
                // transaction. Its ObjectId is only valid after Add.
                transaction.AddNewlyCreatedDBObject(oLayerRecord, true);

                return oLayerRecord.ObjectId;
            }
            else
            {
                return oLayerTable[layerName];
            }
        }

        public static void SetLayerStatesTo(LayerTableRecord layer, string layerName, bool contains, bool isPlottable)
        {
            // With contains set, any case-insensitive substring match qualifies. Otherwise only a
            // case-insensitive exact name match does.
            if ((contains && layer.Name.ToLower().Contains(layerName.ToLower()))
                || string.Equals(layer.Name, layerName, StringComparison.InvariantCultureIgnoreCase))
            {
                layer.IsPlottable = isPlottable;
                // Visibility follows plottability: a non-plottable layer is also turned off.
                layer.IsOff = !isPlottable;
            }
        }


        /// <summary>
        /// Delete a layer if possible
        /// </summary>
        /// <param name="layer">Layer</param>
        public static void DeleteLayer(LayerTableRecord layer)
        {
            try
            {
                // erase the layer
                if (layer.IsFrozen)
                {
                    // The layer is thawed before it is erased. Exceptions from Erase reach the
                    // caller unchanged.
                    layer.IsFrozen = false;
                }
                layer.Erase();
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// call the Freeze/Thaw of the layer
        /// </summary>
        /// <param name="layer">LayerTableRecord</param>
        /// <param name="newState">new frozen state: true or false</param>
        /// <returns>Return the old frozen state</returns>
        public static bool FreezeUnFreeze(LayerTableRecord layer, bool newState)
        {
            // The previous state is returned so the caller can restore it later.
            bool oldState = layer.IsFrozen;
            layer.IsFrozen = newState;
            return oldState;
        }

        /// <summary>
        /// call the On/Off of the layer
        /// </summary>
        /// <param name="layer">LayerTableRecord</param>
        /// <param name="newState">new off state: off (true) or on (false)</param>
        /// <returns>Return the old off state</returns>
        public static bool SetOnOff(LayerTableRecord layer, bool newState)
        {
            // The previous off state is returned so the caller can restore it later.
            bool oldState = layer.IsOff;
            layer.IsOff = newState;
            return oldState;
        }
    }
}
