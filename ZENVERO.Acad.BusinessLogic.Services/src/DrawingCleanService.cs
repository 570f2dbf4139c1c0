/*
 * Performs bulk edits on an AutoCAD drawing database: it purges layers and blocks, erases proxy
 * objects, solid hatches, wipeouts, layouts or unselected model-space entities, sets a line
 * weight, makes entities annotative and scales model space. PurgeLayers and PurgeBlocks work
 * inside a transaction the caller supplies and leave the commit to the caller. EraseProxies opens
 * objects directly, with no transaction. The other public methods each start, commit and dispose
 * their own transaction. Recursive helpers walk a block table record and step into the definition
 * behind each block reference, so nested content is reached. Most per-entity steps swallow
 * exceptions, so one failing object does not stop the pass.
 */
using System;
using System.Linq;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using ZENVERO.Acad.BusinessLogic.Services.Interfaces;
using ZENVERO.BusinessLogic.Services;
using LumenWorks.Framework.IO.Csv;
using Exception = Autodesk.AutoCAD.Runtime.Exception;
using ErrorStatus = Autodesk.AutoCAD.Runtime.ErrorStatus;
using ZENVERO.BusinessLogic.Services.Interfaces;

namespace ZENVERO.Acad.BusinessLogic.Services
{
    public class DrawingCleanService : IDrawingCleanService
    {
        /// <summary>
        /// Static, and overwritten by every construction, so the static helpers below log through
        /// whichever logger was passed in last.
        /// </summary>
        private static IFC1Logger _fc1Logger;


        public DrawingCleanService(IFC1Logger fC1Logger)
        {
            _fc1Logger = fC1Logger;
        }

        /// <summary>
        /// Runs inside the caller's transaction and does not commit. A null or empty prefix selects
        /// every layer, and CleanLayers then narrows that set to the layers that can be purged.
        /// </summary>
        public void PurgeLayers(Database database, Transaction transaction, string layerPrefix)
        {
            _fc1Logger.Information(FC1LoggerForWhat.CadProcessing, "DrawingCleanService/PurgeLayers");

            CleanLayers(database, transaction, layerPrefix);
        }

        /// <summary>
        /// Each object is opened for read and then upgraded before erasing. Erase(true) records the
        /// erase in the transaction, so it is rolled back if the caller's transaction aborts.
        /// </summary>
        private void DeleteCollection(Transaction transaction, ObjectIdCollection collIds)
        {
            foreach (ObjectId id in collIds)
            {
                DBObject dBObject = transaction.GetObject(id, OpenMode.ForRead);
                dBObject.UpgradeOpen();
                dBObject.Erase(true);
            }
        }


        public void PurgeBlocks(Database database, Transaction transaction, string prefix)
        {
            _fc1Logger.Information(FC1LoggerForWhat.CadProcessing, "DrawingCleanService/PurgeBlocks");

            BlockTable blockTable = (BlockTable)transaction.GetObject(database.BlockTableId, OpenMode.ForRead);

            foreach (ObjectId blockId in blockTable)
            {
                if (blockId.IsErased) continue;
                transaction.GetObject(blockId, OpenMode.ForRead);
                BlockTableRecord blockTableRecord = transaction.GetObject(blockId, OpenMode.ForRead) as BlockTableRecord;

                // Layout records (model space and paper spaces) are skipped, so only block
                // definitions can be purged here.
                if (blockTableRecord == null || blockTableRecord.IsLayout) continue;
                // The prefix match is case-sensitive. With prefix "TMP", "TMP_Door" matches and
                // "tmp_Door" does not. A null or empty prefix takes every non-layout block.
                if (string.IsNullOrEmpty(prefix) || blockTableRecord.Name.StartsWith(prefix))
                {
                    // Collected before the anonymous records are handled, so these are only the
                    // direct references to this definition itself.
                    ObjectIdCollection blockRefIds = blockTableRecord.GetBlockReferenceIds(true, false);

                    // Anonymous records tied to this definition are erased first, each after its
                    // own references, and the definition itself is erased last.
                    foreach (ObjectId anonymousBlockId in blockTableRecord.GetAnonymousBlockIds())
                    {
                        if (anonymousBlockId.IsErased) continue;
                        BlockTableRecord annonymousBlockTableRecord = transaction.GetObject(anonymousBlockId, OpenMode.ForRead) as BlockTableRecord;
                        if (annonymousBlockTableRecord == null) continue;

                        ObjectIdCollection anonymousBlockRefIds = annonymousBlockTableRecord.GetBlockReferenceIds(true, false);

                        DeleteCollection(transaction, anonymousBlockRefIds);
                        annonymousBlockTableRecord.UpgradeOpen();
                        annonymousBlockTableRecord.Erase(true);
                    }
                    // References go before their definition, so no live reference is left pointing
                    // at an erased record.
                    DeleteCollection(transaction, blockRefIds);
                    blockTableRecord.UpgradeOpen();
                    blockTableRecord.Erase(true);

                }
            }
        }



        /// <summary>
        /// Walks a range of handles rather than the block table, so it also reaches proxy objects
        /// that no block record owns, such as dictionary entries. It uses no transaction, and every
        /// erase is applied when the object is closed at the end of its using block.
        /// </summary>
        public void EraseProxies(Database db)
        {
            _fc1Logger.Information(FC1LoggerForWhat.CadProcessing, "DrawingCleanService/EraseProxies");

            // Выбираем особые типы объектов - ProxyEntities и ProxyObjects
            RXClass proxyEntityClass =
                RXObject.GetClass(typeof(ProxyEntity));
            RXClass proxyObjectClass =
                RXObject.GetClass(typeof(ProxyObject));

            ObjectId id;

            // Начиная с самого первого создаenным AutoCAD'ом
            // объектом и далее в течение 10 тыс.
            // генерируемых объектов AutoCAD'ом, выполняем проверку
            // и удаляем указанные объекты

            // Проверяем, не было ли сгенерировано
            // отрицательное значение объекта

            if (db.BlockTableId.Handle.Value < 0)
                return;

            // The scan runs from the block table handle up to the handle seed. For example, with a
            // block table handle of 1 and a handseed of 50000, the check below ends the scan at n
            // = 10002, where 10002 - 1 = 10001. So a large drawing is only partly scanned, and
            // only its lowest handles are checked.
            for (long n = db.BlockTableId.Handle.Value;
                n < db.Handseed.Value;
                n++)
            {
                // проверяем - не более ли, чем на 10 тыс. объектов мы ушли
                // вперед?

                if ((n - db.BlockTableId.Handle.Value) > 10000)
                    break;

                // Используем Database.TryGetObjectId для
                // возврата ObjectID для заданного
                // Handle объекта
                if (!db.TryGetObjectId(new Handle(n), out id))
                    continue;

                // Proxy objects are tested before proxy entities. An already erased id is skipped
                // in both branches.
                if (id.ObjectClass.IsDerivedFrom(proxyObjectClass) && !id.IsErased)
                {
                    try
                    {
                        using (DBObject obj = id.Open(OpenMode.ForWrite))
                        {
                            obj.Erase();
                        }
                    }
                    catch
                    {
                        // Used only when a plain erase of a proxy object throws. The new
                        // dictionary is never added to the database and is disposed when this
                        // block ends.
                        using (DBDictionary ourProxies = new DBDictionary())
                        {
                            using (DBObject obj = id.Open(OpenMode.ForWrite))
                            {
                                // Используем метод DBObject.HandOverTo, предназначенный для
                                // избавления AutoCAD'а от объекта, сопровождая такое удаление
                                // простым сохранением объекта
                                try
                                {
                                    // The two true arguments keep the proxy's xdata and extension
                                    // dictionary on the replacing object. Any failure here is
                                    // ignored and the scan moves on.
                                    obj.HandOverTo(ourProxies, true, true);
                                }
                                catch { }
                            }
                        }
                    }
                }
                else if (id.ObjectClass.IsDerivedFrom(proxyEntityClass) && !id.IsErased)
                {
                    // Proxy entities have no fallback: if the erase throws, the entity stays in
                    // the drawing.
                    try
                    {
                        using (DBObject obj = id.Open(OpenMode.ForWrite))
                        {
                            obj.Erase();
                        }
                    }
                    catch
                    {
                    }
                }
            }
        }


        /// <summary>
        /// Audit(true, false) repairs errors without echoing them, before any cleaning. CleanLayers
        /// then runs with no prefix, so every purgeable layer goes, and CleanElements makes
        /// model-space content annotative. Errors inside the two helpers are swallowed, so the
        /// result is always true. Only Audit or Commit can throw out of here.
        /// </summary>
        public bool ProcessClean(Database database)
        {
            _fc1Logger.Information(FC1LoggerForWhat.CadProcessing, "DrawingCleanService/ProcessClean");

            using (var trans = database.TransactionManager.StartTransaction())
            {
                database.Audit(true, false);

                CleanLayers(database, trans);
                CleanElements(database, trans);
                trans.Commit();
            }
            return true;
        }


        /// <summary>
        /// Model space is passed explicitly and then again as one of the block table records,
        /// together with the paper spaces and every block definition.
        /// </summary>
        public bool ProcessHatchClean(Database database)
        {
            _fc1Logger.Information(FC1LoggerForWhat.CadProcessing, "DrawingCleanService/ProcessHatchClean");

            using (var transaction = database.TransactionManager.StartTransaction())
            {
                BlockTable blockTable = (BlockTable)transaction.GetObject(database.BlockTableId, OpenMode.ForRead);
                RemoveAllHatch(blockTable[BlockTableRecord.ModelSpace], transaction);

                foreach (ObjectId btrId in blockTable)
                {
                    RemoveAllHatch(btrId, transaction);
                }

                transaction.Commit();
            }
            return true;
        }



        /// <summary>
        /// Entities are changed only in model space and in the block definitions reachable through
        /// its references. Every layer then gets the same weight as well.
        /// </summary>
        public bool ProcessLineWeightCleanCommand(Database database, LineWeight lineWeight)
        {
            _fc1Logger.Information(FC1LoggerForWhat.CadProcessing, "DrawingCleanService/ProcessLineWeightCleanCommand");

            using (var transaction = database.TransactionManager.StartTransaction())
            {
                BlockTable blockTable = (BlockTable)transaction.GetObject(database.BlockTableId, OpenMode.ForRead);
                // Внутренние объекты (блоков, точечной подложки)
                ProcessingDwgsEntities(blockTable[BlockTableRecord.ModelSpace], transaction, lineWeight);

                // Sets the weight on each layer record too, so entities whose weight follows their
                // layer take the same value.
                CLineWeightLayer(database, transaction, lineWeight);

                transaction.Commit();
            }
            return true;
        }

        /// <summary>
        /// Keeps only the ids in selectedIds and erases every other model-space entity. An empty
        /// array erases all of them, and a null array throws from Enumerable.Contains. Each lookup
        /// is a linear scan of the array.
        /// </summary>
        public bool ProcessRemoveEntities(Database database, ObjectId[] selectedIds)
        {
            _fc1Logger.Information(FC1LoggerForWhat.CadProcessing, "DrawingCleanService/ProcessRemoveEntities");

            using (var transaction = database.TransactionManager.StartTransaction())
            {
                BlockTableRecord btr = transaction.GetObject(
                    SymbolUtilityServices.GetBlockModelSpaceId(database), OpenMode.ForWrite) as BlockTableRecord;
                if (btr != null)
                {
                    foreach (ObjectId objId in btr)
                    {
                        if (!selectedIds.Contains(objId))
                        {
                            Entity? ent = transaction.GetObject(objId, OpenMode.ForWrite) as Entity;
                            if (ent != null)
                            {
                                ent.Erase(true);
                            }
                        }
                    }
                }
                transaction.Commit();
            }
            return true;
        }

        /// <summary>
        /// Leaves only the Model tab and one layout named "Layout1". All other layouts are deleted
        /// through the current document's LayoutManager.
        /// </summary>
        public bool ProcessRemoveLayouts(Database database)
        {
            _fc1Logger.Information(FC1LoggerForWhat.CadProcessing, "DrawingCleanService/ProcessRemoveLayouts");

            // Model is made current before any layout is deleted.
            LayoutManager.Current.CurrentLayout = "Model";
            using (var transaction = database.TransactionManager.StartTransaction())
            {
                DBDictionary dictionary = transaction.GetObject(database.LayoutDictionaryId, OpenMode.ForWrite) as DBDictionary;
                if (dictionary != null)
                {
                    // Creates "Layout1" when it is missing, so one paper-space layout remains
                    // after the others are removed.
                    if (!dictionary.Contains("Layout1"))
                    {
                        LayoutManager.Current.CreateLayout("Layout1");
                    }
                    // Ids are gathered first and deleted after the loop, so the dictionary is not
                    // changed while it is being enumerated.
                    ObjectIdCollection layoutIds = new ObjectIdCollection();
                    foreach (DBDictionaryEntry entry in dictionary)
                    {
                        // ToLower makes the check case-insensitive, so entries such as "MODEL" or
                        // "LAYOUT1" are also kept.
                        if (!entry.Key.ToLower().Equals("model") && !entry.Key.ToLower().Equals("layout1"))
                        {
                            layoutIds.Add(entry.Value);
                        }
                    }
                    foreach (ObjectId layoutId in layoutIds)
                    {
                        RemoveLayout(transaction, layoutId);
                    }
                }
                transaction.Commit();
            }
            return true;
        }


        /// <summary>
        /// Same traversal as ProcessHatchClean: model space, then every block table record, with
        /// wipeouts removed at each level.
        /// </summary>
        public bool ProcessWipeoutClean(Database database)
        {
            _fc1Logger.Information(FC1LoggerForWhat.CadProcessing, "DrawingCleanService/ProcessWipeoutClean");

            using (var transaction = database.TransactionManager.StartTransaction())
            {
                BlockTable blockTable = (BlockTable)transaction.GetObject(database.BlockTableId, OpenMode.ForWrite);
                RemoveAllWipeout(blockTable[BlockTableRecord.ModelSpace], transaction);

                foreach (ObjectId btrId in blockTable)
                {
                    RemoveAllWipeout(btrId, transaction);
                }

                transaction.Commit();
            }
            return true;
        }

        /// <summary>
        /// The attribute lets the empty catch below also receive corrupted-state exceptions on .NET
        /// Framework. A failure on one entity is ignored and the walk continues.
        /// </summary>
        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        private static void RemoveAllWipeout(ObjectId btrId, Transaction transaction)
        {
            if (btrId == ObjectId.Null) return;

            BlockTableRecord btr = transaction.GetObject(btrId, OpenMode.ForWrite) as BlockTableRecord;
            if (btr is null) return;

            foreach (var objId in btr)
            {
                // A null id ends the walk of this record, and any entities after it are left
                // unvisited.
                if (objId == ObjectId.Null) return;

                // This call sits outside the try, so a failure to open an entity propagates to the
                // caller.
                Entity ent = transaction.GetObject(objId, OpenMode.ForWrite) as Entity;

                try
                {
                    if (ent is null) continue;

                    BlockReference br = ent as BlockReference;
                    if (br is not null)
                    {
                        // Recursion follows the definition behind each reference. A definition
                        // referenced three times is walked three times, and the later walks find
                        // its wipeouts already erased.
                        RemoveAllWipeout(br.BlockTableRecord, transaction);
                    }
                    else
                    {
                        Wipeout wipeoutRemover = ent as Wipeout;
                        if (wipeoutRemover is not null)
                        {
                            wipeoutRemover.Erase();
                        }
                        RemoveEntityWithType(ent, typeof(Wipeout));
                        RemoveEntityWithType(ent, typeof(Wipeout));
                    }
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Erases hatches whose pattern name is exactly "SOLID", plus Solid and Trace entities, in
        /// this record and in every nested block definition.
        /// </summary>
        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        private static void RemoveAllHatch(ObjectId btrId, Transaction transaction)
        {
            if (btrId == ObjectId.Null) return;

            BlockTableRecord btr = transaction.GetObject(btrId, OpenMode.ForWrite) as BlockTableRecord;
            if (btr is null) return;

            foreach (var objId in btr)
            {
                if (objId == ObjectId.Null) return;

                Entity ent = transaction.GetObject(objId, OpenMode.ForWrite) as Entity;

                try
                {
                    if (ent is null) continue;

                    BlockReference br = ent as BlockReference;
                    if (br is not null)
                    {
                        RemoveAllHatch(br.BlockTableRecord, transaction);
                    }
                    else
                    {
                        Hatch hatchEntity = ent as Hatch;
                        if (hatchEntity is not null && hatchEntity.PatternName == "SOLID")
                        {
                            // Associations are removed before the erase, so no boundary object
                            // keeps a link to the erased hatch.
                            hatchEntity.RemoveAssociatedObjectIds();
                            hatchEntity.Erase();
                        }
                        RemoveEntityWithType(ent, typeof(Solid));
                        RemoveEntityWithType(ent, typeof(Trace));
                    }
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Compares the exact runtime type, so an instance of a class derived from the given type
        /// is not erased.
        /// </summary>
        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        private static void RemoveEntityWithType(Entity entity, Type type)
        {
            if (entity.GetType() == type)
            {
                entity.Erase();
            }
        }

        /// <summary>
        /// Deletes the layout by name through the current document's LayoutManager rather than
        /// erasing the Layout object itself. Ids that are already erased are skipped.
        /// </summary>
        private static void RemoveLayout(Transaction transaction, ObjectId layoutId)
        {
            _fc1Logger.Information(FC1LoggerForWhat.CadProcessing, $"DrawingCleanService/RemoveLayout for ${layoutId}");

            if (!layoutId.IsErased)
            {
                Layout? layout = transaction.GetObject(layoutId, OpenMode.ForRead) as Layout;
                if (layout != null)
                {
                    LayoutManager.Current.DeleteLayout(layout.LayoutName);
                }
            }
        }

        /// <summary>
        /// Sets the given line weight on every non-reference entity in the record and, recursively,
        /// inside the definitions of block references.
        /// </summary>
        private static void ProcessingDwgsEntities(ObjectId btrId, Transaction transaction,LineWeight lineWeight)
        {
            if (btrId == ObjectId.Null) return;

            BlockTableRecord btr = transaction.GetObject(btrId, OpenMode.ForWrite) as BlockTableRecord;
            if (btr == null) return;

            foreach (var objId in btr)
            {
                if (objId == ObjectId.Null) return;

                // The fourth argument forces the entity open even when its layer is locked, so
                // entities on locked layers still get the new weight.
                Entity ent = transaction.GetObject(objId, OpenMode.ForWrite, false, true) as Entity;

                try
                {
                    if (ent == null) continue;

                    BlockReference br = ent as BlockReference;
                    if (br != null)
                    {
                        ProcessingDwgsEntities(br.BlockTableRecord, transaction, lineWeight);
                    }
                    else
                    {
                        // Block references themselves are not changed; only the entities inside
                        // their definitions get the weight.
                        ent.LineWeight = lineWeight;
                    }
                }
                catch { }
            }
        }

        /// <summary>
        /// Assigns the given line weight to every layer record in the layer table.
        /// </summary>
        private static void CLineWeightLayer(Database database,Transaction transaction, LineWeight lineWeight)
        {
            _fc1Logger.Information(FC1LoggerForWhat.CadProcessing, "DrawingCleanService/CLineWeightLayer ");
            
            LayerTable layerTable = transaction.GetObject(database.LayerTableId, OpenMode.ForWrite) as LayerTable;

            if (layerTable != null)
            {
                foreach (ObjectId id in layerTable)
                {
                    LayerTableRecord layerTableRecord =  transaction.GetObject(id, OpenMode.ForWrite) as LayerTableRecord;
                    if(layerTableRecord != null)
                    {
                        layerTableRecord.LineWeight = lineWeight;
                    }
                }
            }
        }

        /// <summary>
        /// Purges layers whose names start with layerPrefix, or every layer when the prefix is null
        /// or empty. Each matching layer is unlocked and marked reconciled, and the current layer
        /// is set to "0" so the old current layer can be purged. Database.Purge then removes from
        /// the collection every id still in use, and only the ids left are erased. For example,
        /// with prefix "TMP", an empty TMP_A and a TMP_B that holds entities are both unlocked, but
        /// only TMP_A is erased.
        /// </summary>
        private static void CleanLayers(Database database, Transaction transaction, string layerPrefix = null)
        {
            _fc1Logger.Information(FC1LoggerForWhat.CadProcessing, "DrawingCleanService/CleanLayers for prefix=$" + layerPrefix);

            var coll = new ObjectIdCollection();
            try
            {
                var layerTable = transaction.GetObject(database.LayerTableId, OpenMode.ForWrite) as LayerTable;
                if (layerTable != null)
                {
                    foreach (var id in layerTable)
                    {
                        var ltr = transaction.GetObject(id, OpenMode.ForWrite) as LayerTableRecord;
                        if (ltr == null) continue;

                        if (string.IsNullOrEmpty(layerPrefix) || ltr.Name.StartsWith(layerPrefix))
                        {
                            if (ltr.IsLocked)
                                ltr.IsLocked = false;

                            if (!ltr.IsReconciled)
                                ltr.IsReconciled = true;

                            coll.Add(id);
                        }
                    }

                    // Layer "0" stays in the collection when no prefix is given, and Purge filters
                    // it out as non-purgeable.
                    database.Clayer = layerTable["0"];
                }
            }
            catch
            {
            }

            // If the first block fails partway, the layers collected so far are still purged here.
            try
            {
                database.Purge(coll);

                foreach (ObjectId id in coll)
                {
                    var ste = transaction.GetObject(id, OpenMode.ForWrite) as SymbolTableRecord;

                    try
                    {
                        // Erase failures on single layers are ignored, so the rest of the
                        // purgeable layers are still erased.
                        ste?.Erase(true);
                    }
                    catch
                    {
                    }
                }

            }
            catch
            {
            }
        }

        /// <summary>
        /// Only model space is walked, together with the block definitions reached through its
        /// references. Any failure ends the pass silently.
        /// </summary>
        private static void CleanElements(Database database, Transaction transaction)
        {
            _fc1Logger.Information(FC1LoggerForWhat.CadProcessing, "DrawingCleanService/CleanElements");

            try
            {
                var blockTable = (BlockTable)transaction.GetObject(database.BlockTableId, OpenMode.ForRead);

                ProcessingDwgsEntities(blockTable[BlockTableRecord.ModelSpace], transaction);

            }
            catch
            {
            }
        }

        /// <summary>
        /// Makes every block reference and entity annotative, recursing into referenced
        /// definitions. Objects are opened for read and upgraded only when a change is needed, then
        /// downgraded again.
        /// </summary>
        private static void ProcessingDwgsEntities(ObjectId btrId, Transaction transaction)
        {
            try
            {
                if (btrId == ObjectId.Null) return;

                if (transaction.GetObject(btrId, OpenMode.ForRead) is not BlockTableRecord btr) return;

                foreach (var objId in btr)
                {
                    // As in the other walkers, a null id ends the loop over this record instead of
                    // being skipped.
                    if (objId == ObjectId.Null) return;

                    Entity ent = transaction.GetObject(objId, OpenMode.ForRead) as Entity;

                    try
                    {
                        if (ent == null) continue;

                        BlockReference br = ent as BlockReference;

                        if (br != null)
                        {
                            // The reference is made annotative before recursion, and its
                            // definition's entities are then handled in the nested call.
                            if (br.Annotative == AnnotativeStates.False)
                            {
                                br.UpgradeOpen();
                                br.Annotative = AnnotativeStates.True;
                                br.DowngradeOpen();
                            }
                            ProcessingDwgsEntities(br.BlockTableRecord, transaction);
                        }
                        else
                        {
                            // Rotated dimensions are set annotative without first checking their
                            // state. The general check below covers every other entity type.
                            RotatedDimension dim = ent as RotatedDimension;
                            if (dim != null)
                            {
                                dim.UpgradeOpen();
                                dim.Annotative = AnnotativeStates.True;
                                dim.DowngradeOpen();
                            }

                            if (ent.Annotative == AnnotativeStates.False)
                            {
                                ent.UpgradeOpen();
                                ent.Annotative = AnnotativeStates.True;
                                ent.DowngradeOpen();
                            }
                        }
                    }
                    catch { }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Scales each top-level model-space entity about the origin. With factor 0.001, a line
        /// from (0,0,0) to (5000,0,0) ends at (5,0,0). Block definitions are not touched: a
        /// reference is scaled as a whole, so its content scales with it.
        /// </summary>
        public bool ProcessFScale(Database database, double factor)
        {
            _fc1Logger.Information(FC1LoggerForWhat.CadProcessing, "DrawingCleanService/ProcessFScale");

            using (var transaction = database.TransactionManager.StartTransaction())
            {
                BlockTable blockTable = (BlockTable)transaction.GetObject(database.BlockTableId, OpenMode.ForRead);
                ObjectId ms = blockTable[BlockTableRecord.ModelSpace];
                BlockTableRecord btr = (BlockTableRecord)transaction.GetObject(ms, OpenMode.ForRead);

                foreach (var objId in btr)
                {
                    if (objId != ObjectId.Null)
                    {
                        Entity ent = transaction.GetObject(objId, OpenMode.ForRead) as Entity;

                        if (ent != null)
                        {
                            ent.UpgradeOpen();
                            ent.TransformBy(Matrix3d.Scaling(factor, new Point3d(0, 0, 0)));
                            ent.DowngradeOpen();
                        }
                    }
                }

                // Insertion units are set to meters whatever the factor was.
                database.Insunits = UnitsValue.Meters;
                transaction.Commit();
            }

            return true;
        }
    }
}
