/*
 * Loads block definitions into a drawing from DWG files and places references to them. InsertBlock
 * looks the definition up by name first and reads the file only when it is absent. The file is
 * then either turned whole into a definition named after the file or one named definition is
 * copied out of it. The reference goes into the current space or a named layout and then receives
 * attribute references and dynamic property values. ListBlockFromDefinitionName collects a
 * definition's references, including those of its anonymous variants.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

namespace ZENVERO.Acad.Utils;

public static class BlockUtils
{
    /// <summary>
    /// Returns the definition's id, or ObjectId.Null when the block table has no record of that
    /// name.
    /// </summary>
    public static ObjectId IsDefined(Database database, Transaction transaction, string blockName)
    {
        var acBlkTbl = (BlockTable)transaction.GetObject(database.BlockTableId, OpenMode.ForRead);
        if (acBlkTbl.Has(blockName)) return acBlkTbl[blockName];
        return ObjectId.Null;
    }

    public static ObjectId CreateBlockReference(Database database, Transaction transaction, string fileName,
        string blockName)
    {
        // A missing file gives ObjectId.Null rather than an exception; an empty block name means
        // the whole file becomes the definition.
        if (!File.Exists(fileName)) return ObjectId.Null;

        if (string.IsNullOrEmpty(blockName)) return CreateBlockReferenceFromFile(database, transaction, fileName);

        return CopyBlockReferenceFromFile(database, transaction, fileName, blockName);
    }

    private static ObjectId CreateBlockReferenceFromFile(Database database, Transaction transaction, string fileName)
    {
        var filenamewithoutext = Path.GetFileNameWithoutExtension(fileName);
        var destId = ObjectId.Null;
        try
        {
            // The side database starts empty and without a document, is filled by ReadDwgFile and
            // is disposed once its model space has been inserted as a definition named after the
            // file.
            using (var sourceDb = new Database(false, true))
            {
                sourceDb.ReadDwgFile(fileName, FileShare.Read, true, null);
                destId = database.Insert(filenamewithoutext, sourceDb, true);
            }
        }
        catch
        {
        }

        // Any failure while reading or inserting is swallowed, leaving ObjectId.Null.
        return destId;
    }

    private static ObjectId CopyBlockReferenceFromFile(Database database, Transaction transaction, string fileName,
        string blockName)
    {
        using (var sourceDb = new Database(false, true))
        {
            try
            {
                sourceDb.ReadDwgFile(fileName, FileOpenMode.OpenForReadAndAllShare, true, "");
                var idBlock = ObjectId.Null;
                // A separate OpenCloseTransaction reads the side database, which the caller's
                // transaction does not cover.
                using (var otr = new OpenCloseTransaction())
                {
                    //Open blockTable as read
                    var acBlkTbl = (BlockTable)otr.GetObject(sourceDb.BlockTableId, OpenMode.ForRead);
                    //blockTable contains blockName
                    if (acBlkTbl.Has(blockName)) idBlock = acBlkTbl[blockName];
                }

                if (!idBlock.IsNull)
                {
                    var arrIdObj = new ObjectIdCollection();
                    arrIdObj.Add(idBlock);
                    var mapping = new IdMapping();
                    // Replace means a definition of the same name already in the target is
                    // overwritten by the one from the file.
                    sourceDb.WblockCloneObjects(arrIdObj, database.BlockTableId, mapping,
                        DuplicateRecordCloning.Replace, false);

                    //The block is cloned
                    if (mapping[idBlock].IsCloned) return mapping[idBlock].Value;
                }
                else
                {
                    throw new Exception("Block" + blockName + "not insertable from " + fileName);
                }
            }
            catch
            {
                // Every failure, including a name the file lacks, surfaces as a new exception with
                // this message, without the inner exception attached.
                throw new Exception("Block" + blockName + "not insertable from " + fileName);
            }
        }

        // Reached when the mapping does not report the block as cloned.
        return ObjectId.Null;
    }

    public static ObjectId InsertBlock(Database database, Transaction transaction, string layoutName, string fileName,
        string blockName, string layerName, Point3d insertionPoint, double scale = 1, double orientation = 0,
        Dictionary<string, string> attributes = null, Dictionary<string, string> dynamicProperties = null)
    {
        var blockNameTemp = blockName;
        // With no block name the definition is looked up under the file's base name, which is the
        // name CreateBlockReferenceFromFile inserts it under.
        if (string.IsNullOrEmpty(blockName)) blockNameTemp = Path.GetFileNameWithoutExtension(fileName);
        var acObjIdBlockDef = IsDefined(database, transaction, blockNameTemp);
        if (acObjIdBlockDef == ObjectId.Null)
            acObjIdBlockDef = CreateBlockReference(database, transaction, fileName, blockName);
        if (acObjIdBlockDef == ObjectId.Null) throw new Exception("No block" + blockNameTemp + "found");

        var currentSpaceId = database.CurrentSpaceId;
        if (!string.IsNullOrEmpty(layoutName))
        {
            var layoutId = ObjectId.Null;
            var acDBDic = (DBDictionary)transaction.GetObject(database.LayoutDictionaryId, OpenMode.ForRead);

            // An unknown layout name throws in GetAt, and the catch keeps the current space as the
            // target.
            try
            {
                layoutId = acDBDic.GetAt(layoutName);
                var acLay = (Layout)transaction.GetObject(layoutId, OpenMode.ForRead);
                currentSpaceId = acLay.BlockTableRecordId;
            }
            catch
            {
                // ignored
            }
        }

        var objectId_Layer = ObjectId.Null;
        if (!string.IsNullOrEmpty(layerName))
            objectId_Layer = LayerUtils.CreateLayer(database, transaction, layerName, false, true, null);

        var space =
            (BlockTableRecord)transaction.GetObject(currentSpaceId, OpenMode.ForWrite);
        var acBlkRef = new BlockReference(insertionPoint, acObjIdBlockDef);
        acBlkRef.SetDatabaseDefaults(database);

        // Scale 0 or 1 leaves the default unit scale; orientation is a rotation in radians.
        if (scale != 0 && scale != 1)
            acBlkRef.ScaleFactors = new Scale3d(scale);
        if (orientation != 0) acBlkRef.Rotation = orientation;
        if (objectId_Layer != ObjectId.Null)
            acBlkRef.LayerId = objectId_Layer;
        // The reference must be in the database before attributes can be appended to it, so it is
        // appended and registered first.
        var insId = space.AppendEntity(acBlkRef);
        transaction.AddNewlyCreatedDBObject(acBlkRef, true);
        var acBlkTblRec = (BlockTableRecord)transaction.GetObject(acObjIdBlockDef, OpenMode.ForRead);
        if (acBlkTblRec.HasAttributeDefinitions)
            foreach (var asObjId in acBlkTblRec)
                if (asObjId.ObjectClass.DxfName == "ATTDEF")
                {
                    var attrDef = (AttributeDefinition)transaction.GetObject(asObjId, OpenMode.ForRead);
                    // Constant attributes are drawn by the definition itself and get no reference.
                    if (attrDef == null || attrDef.Constant) continue;
                    var attrRef = new AttributeReference();
                    attrRef.SetAttributeFromBlock(attrDef, acBlkRef.BlockTransform);
                    attrRef.TextString = attrDef.TextString;
                    // The caller's value for a tag replaces the definition's default text; tags
                    // missing from the dictionary keep the default.
                    if (attributes != null && attributes.ContainsKey(attrDef.Tag))
                        attrRef.TextString = attributes[attrDef.Tag];
                    acBlkRef.AttributeCollection.AppendAttribute(attrRef);
                    transaction.AddNewlyCreatedDBObject(attrRef, true);
                }

        // Only writable dynamic properties named in the dictionary are set; the rest keep their
        // current values.
        if (acBlkRef.IsDynamicBlock && dynamicProperties != null)
            foreach (DynamicBlockReferenceProperty prop in acBlkRef.DynamicBlockReferencePropertyCollection)
                if (!prop.ReadOnly && dynamicProperties.ContainsKey(prop.PropertyName))
                    prop.Value = dynamicProperties[prop.PropertyName];

        return insId;
    }

    public static ObjectIdCollection ListBlockFromDefinitionName(Database database, Transaction transaction,
        string blockName)
    {
        var acObjIdBlockDef = IsDefined(database, transaction, blockName);
        // An undefined name gives null, not an empty collection.
        if (acObjIdBlockDef == ObjectId.Null)
            return null;
        var record = (BlockTableRecord)transaction.GetObject(acObjIdBlockDef, OpenMode.ForRead);
        var references = record.GetBlockReferenceIds(true, false);
        // Dynamic block references with changed properties point at anonymous definitions, so
        // their references are gathered too.
        foreach (ObjectId blockid in record.GetAnonymousBlockIds())
        {
            var blockrecord = (BlockTableRecord)transaction.GetObject(blockid, OpenMode.ForRead);
            foreach (ObjectId referenceId in blockrecord.GetBlockReferenceIds(true, false))
                references.Add(referenceId);
        }

        return references;
    }
}
