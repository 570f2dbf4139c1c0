/*
 * Manages the external references of AutoCAD drawings: DWG xrefs held as block table records, PDF
 * underlays held in a named-objects dictionary, and raster images held in the image dictionary.
 * Most operations are split into one helper per reference kind, and a public method calls them in
 * a fixed order inside a transaction the caller supplies. The DWG helpers walk the host xref
 * graph, and the PDF and image helpers walk their dictionaries. Some operations open referenced
 * DWG files as side databases and recurse into them to copy, relocate or rewrite their own
 * references before saving them. Others attach new references in a grid, align references between
 * two point pairs, or reconcile reference paths with the blueprint lists of a zoning model through
 * the layer service.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using ZENVERO.Models.Models;
using ZENVERO.Acad.BusinessLogic.Services.Interfaces;
using ZENVERO.Acad.Utils;
using ZENVERO.BusinessLogic.Services;
using ZENVERO.BusinessLogic.Services.Interfaces;
using BELNOVIK.Switch.Utils.Extensions;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using Caliburn.Micro;

namespace ZENVERO.Acad.BusinessLogic.Services
{
    /// <summary>
    /// Holds no per-drawing state. Every method works on the database, and usually the transaction,
    /// that it is given, so one instance can serve any number of drawings.
    /// </summary>
    public class ExternalReferenceService : IExternalReferenceService
    {
        private readonly ILayerService _layerService;
        private readonly IDrawingDisplayService _drawingDisplayService;
        /// <summary>
        /// The logger is static but is assigned by the instance constructor, so each new instance
        /// replaces it. The static Resolve helpers further down log through it, so they need at
        /// least one instance to have been constructed first.
        /// </summary>
        private static IFC1Logger _fc1Logger;
        /// <summary>
        /// All three collaborators come from the Caliburn.Micro IoC container at construction time,
        /// so the container must be configured before this class is instantiated.
        /// </summary>
        public ExternalReferenceService() {
            _layerService = IoC.Get<ILayerService>();
            _drawingDisplayService = IoC.Get<IDrawingDisplayService>();
            _fc1Logger = IoC.Get<IFC1Logger>();
        }
        /// <summary>
        /// Moves references so that the segment from xrefStart to xrefEnd lands on the segment from
        /// newStart to newEnd. Each reference's insertion point is transformed by GetNewPosition.
        /// That same call returns the rotation to add and the scale to multiply by. The method
        /// opens and commits its own transaction, so the caller must not wrap it in one that
        /// expects to commit these changes.
        /// </summary>
        public void Align(Database database, List<ObjectId> ids, Point3d xrefStart, Point3d xrefEnd, Point3d newStart, Point3d newEnd) {
            _fc1Logger.Information(FC1LoggerForWhat.HIDDEN, "ExternalReferenceService/Align");
            using (Transaction transaction = database.TransactionManager.StartTransaction()) {
                BlockTable blockTable = (BlockTable)transaction.GetObject(database.BlockTableId, OpenMode.ForWrite);
                BlockTableRecord btr = (BlockTableRecord)transaction.GetObject(blockTable[BlockTableRecord.ModelSpace], OpenMode.ForWrite);
                double requestedRotation;
                double requestedScaleFactor;
                Point3d requestedPosition;
                // With no ids given, the method scans every entity in model space. In that case
                // only block references whose block record comes from an external reference are
                // moved. PDF underlays are moved whatever their state.
                if (ids.Count == 0) {
                    foreach (ObjectId id in btr) {
                        BlockReference blockReference = transaction.GetObject(id, OpenMode.ForWrite) as BlockReference;
                        if (blockReference != null) {
                            if (((BlockTableRecord)transaction.GetObject(
                                blockReference.BlockTableRecord, OpenMode.ForWrite)).IsFromExternalReference) {
                                GetNewPosition(
                                    blockReference.Position,
                                    xrefStart,
                                    xrefEnd,
                                    newStart,
                                    newEnd,
                                    out requestedRotation,
                                    out requestedScaleFactor,
                                    out requestedPosition
                                );
                                // The rotation is added to the current one, the position is
                                // replaced outright, and the scale is multiplied. For example, a
                                // reference already at scale 2 that is aligned with a factor of
                                // 1.5 ends up at scale 3.
                                blockReference.Rotation += requestedRotation;
                                blockReference.Position = requestedPosition;
                                blockReference.ScaleFactors *= requestedScaleFactor;
                            }
                        } else {
                            PdfReference pdfReference = transaction.GetObject(id, OpenMode.ForWrite) as PdfReference;
                            if (pdfReference != null) {
                                GetNewPosition(
                                    pdfReference.Position,
                                    xrefStart,
                                    xrefEnd,
                                    newStart,
                                    newEnd,
                                    out requestedRotation,
                                    out requestedScaleFactor,
                                    out requestedPosition
                                );
                                pdfReference.Rotation += requestedRotation;
                                pdfReference.Position = requestedPosition;
                                pdfReference.ScaleFactors *= requestedScaleFactor;
                            }
                        }
                    }
                } else {
                    // With explicit ids, block references are moved without checking whether they
                    // come from an xref. Ids that are neither block references nor PDF references
                    // are passed over without effect.
                    foreach (ObjectId id in ids) {
                        BlockReference blockReference = transaction.GetObject(id, OpenMode.ForWrite) as BlockReference;
                        if (blockReference != null) {
                            GetNewPosition(
                                blockReference.Position,
                                xrefStart,
                                xrefEnd,
                                newStart,
                                newEnd,
                                out requestedRotation,
                                out requestedScaleFactor,
                                out requestedPosition
                            );
                            blockReference.Rotation += requestedRotation;
                            blockReference.Position = requestedPosition;
                            blockReference.ScaleFactors *= requestedScaleFactor;
                        } else {
                            PdfReference pdfReference = transaction.GetObject(id, OpenMode.ForWrite) as PdfReference;
                            if (pdfReference != null) {
                                GetNewPosition(
                                    pdfReference.Position,
                                    xrefStart,
                                    xrefEnd,
                                    newStart,
                                    newEnd,
                                    out requestedRotation,
                                    out requestedScaleFactor,
                                    out requestedPosition
                                );
                                pdfReference.Rotation += requestedRotation;
                                pdfReference.Position = requestedPosition;
                                pdfReference.ScaleFactors *= requestedScaleFactor;
                            }
                        }
                    }
                }

                // Nothing is saved unless this commit is reached. An exception thrown anywhere
                // above discards every move made by the call.
                transaction.Commit();
            }
        }

        /// <summary>
        /// Attaches every page of a PDF as its own underlay and lays the pages out left to right
        /// starting at (x, y). The x, y and maxY values are passed by ref so that consecutive calls
        /// continue the same grid. nbPdfs is a running item counter that drives row wrapping. The
        /// method returns it advanced by the number of pages attached.
        /// </summary>
        public int AttachPdf(Database database, Transaction transaction, string fileName, DBDictionary pdfDict, ref double maxY,
            ref double x, ref double y, BlockTableRecord btr, Matrix3d ucs,
            double rotation, double heightWidth, int nbPdfs, string layer = null) {
            _fc1Logger.Information(FC1LoggerForWhat.HIDDEN, "ExternalReferenceService/AttachPdf " + fileName);
            // The sign of heightWidth carries meaning. Its absolute value is the requested height,
            // and a negative value also caps the width, as handled below.
            double HeightWidth = Math.Abs(heightWidth);
            if (!String.IsNullOrEmpty(layer)) { LayerUtils.CreateLayer(database, transaction, layer, false, true, null); }

            // Callers may pass a null dictionary. In that case the PDF definitions dictionary is
            // fetched, or created, in the same transaction.
            if (pdfDict == null) {
                pdfDict = GetPdfDict(database, transaction);
            }

            // j is the one-based page number. The loop keeps trying pages 1, 2, 3 and so on, and
            // stops at the first page that fails to load.
            int j = 1;
            while (true) {
                ObjectId acDevStdId2;
                using (PdfDefinition pdfDef2 = new PdfDefinition() {
                    SourceFileName = fileName,
                    ItemName = j.ToString(CultureInfo.InvariantCulture)
                }) {
                    // Loaded is false when page j cannot be loaded, which ends the loop. If page 1
                    // already fails, nothing is attached and nbPdfs comes back unchanged.
                    if (!pdfDef2.Loaded) {
                        break;
                    }
                    // Each definition is keyed as the cleaned file name without its extension,
                    // followed by " - " and the page number. For example, page 2 of plan.pdf is
                    // keyed "plan - 2", so every page has its own key.
                    acDevStdId2 = pdfDict.SetAt(string.Format("{0} - {1}", Path.GetFileNameWithoutExtension(fileName).CleanFileNameAndAccents(),
                        pdfDef2.ItemName), pdfDef2);
                    transaction.AddNewlyCreatedDBObject(pdfDef2, true);
                }

                using (PdfReference pdfRef = new PdfReference()) {
                    pdfRef.DefinitionId = acDevStdId2;
                    pdfRef.Rotation = rotation;
                    // Values at or below 1e-6, including zero, leave the underlay at its native
                    // size. EasyAttach relies on this when the drawing's extents give no usable
                    // height.
                    if (HeightWidth > 1e-6) {
                        pdfRef.Height = HeightWidth;
                    }

                    // This applies only when a negative value was passed. For example, with
                    // heightWidth = -5, a page that is 8 wide after its height is set to 5 gets
                    // its width forced to 5.
                    if (HeightWidth > 1e-6 && heightWidth < 0 && pdfRef.Width > HeightWidth) {
                        pdfRef.Width = HeightWidth;
                    }

                    // maxY records the tallest item in the current row. When the row wraps, y is
                    // advanced by that amount.
                    if (pdfRef.Height > maxY) {
                        maxY = pdfRef.Height;
                    }

                    // The layout point (x, y, 0) is transformed by the inverse of the UCS matrix
                    // before it becomes the underlay's position. Because of this, the grid is
                    // computed in one coordinate system and placed in the other.
                    pdfRef.Position =
                        (new Point3d(x, y, 0)).TransformBy(ucs
                            .Inverse());
                    // Pages are placed edge to edge with no gap. The next page starts where this
                    // one's width ends.
                    x = x + pdfRef.Width;

                    // The grid wraps whenever the counter is a multiple of 10. Starting from
                    // nbPdfs = 1, as EasyAttach does, the 10th item closes the first row. Then y
                    // moves up by the tallest height in that row, x returns to the left edge of
                    // the drawing extents, and maxY resets to 0.
                    if (nbPdfs % 10 == 0) {
                        y = y + maxY;
                        x = database.Extmin.X;
                        maxY = 0;
                    }

                    btr.AppendEntity(pdfRef);
                    transaction.AddNewlyCreatedDBObject(pdfRef, true);

                    // The layer is assigned only after the reference is in the database. When a
                    // non-empty name was given, that layer was created at the start of the method.
                    if (layer != null) {
                        pdfRef.Layer = layer;
                    }
                }

                // Both counters advance once per attached page, so the returned count includes
                // every page of this file.
                j++;
                nbPdfs++;
            }

            return nbPdfs;
        }

        /// <summary>
        /// Attaches one raster image as a new image definition plus an image entity, placed at the
        /// same running grid position as AttachPdf. It uses the same ref parameters and the same
        /// row wrap every ten items. The method returns the counter without advancing it for the
        /// image itself.
        /// </summary>
        public int AttachPng(Database database, Transaction transaction, string fileName, ref double x, BlockTableRecord btr,
            ref double y, ref double maxY, Matrix3d ucs,
            double rotation, int nbPdfs, string layer = null) {
            _fc1Logger.Information(FC1LoggerForWhat.HIDDEN, "ExternalReferenceService/AttachPng " + fileName);
            if (!String.IsNullOrEmpty(layer)) { LayerUtils.CreateLayer(database, transaction, layer, false, true, null); }

            int j = 1;
            // Images are registered in the drawing's image dictionary. If the drawing has none
            // yet, it is created here, so the first image attached to an empty drawing still
            // works.
            ObjectId dictionary = RasterImageDef.GetImageDictionary(database);
            if (dictionary.IsNull)
                dictionary = RasterImageDef.CreateImageDictionary(database);

            DBDictionary drawingSpaceImages = (DBDictionary)transaction.GetObject(dictionary, OpenMode.ForRead);
            string imageKey = Path.GetFileNameWithoutExtension(fileName);

            // The key starts as the file name without its extension. If that key is taken, a
            // number is appended: plan, then plan2, plan3, and so on. Each taken key also adds one
            // to nbPdfs.
            while (drawingSpaceImages.Contains(imageKey)) {
                j++;
                imageKey = Path.GetFileNameWithoutExtension(fileName) + j.ToString();
                nbPdfs++;
            }

            RasterImageDef imageDef = new RasterImageDef();
            imageDef.SourceFileName =
                fileName;
            // Load reads the image file. A missing or unreadable file throws here, before anything
            // is added to the dictionary or to the block.
            imageDef.Load();

            // The dictionary was opened for read to test keys. It must be upgraded to write before
            // SetAt can add the new definition.
            drawingSpaceImages.UpgradeOpen();
            ObjectId imageDefId = drawingSpaceImages.SetAt(imageKey, imageDef);
            transaction.AddNewlyCreatedDBObject(imageDef, true);

            RasterImage imageRec = new RasterImage();
            imageRec.ImageDefId = imageDefId;
            imageRec.ShowImage = true;
            imageRec.DisplayOptions = ImageDisplayOptions.Clip;

            // The origin comes from the layout point, transformed by the inverse UCS matrix like
            // the PDF pages. Each axis keeps its direction along X or Y, but its length is the
            // current axis length divided by 100.
            imageRec.Orientation =
                new CoordinateSystem3d(
                    (new Point3d(x, y, 0)).TransformBy(ucs
                        .Inverse()),
                    new Vector3d(imageRec.Orientation.Xaxis.Length / 100, 0, 0),
                    new Vector3d(0, imageRec.Orientation.Yaxis.Length / 100, 0)
                );

            // The image's height (its Y axis length) and width (its X axis length) feed the same
            // row tracking that AttachPdf uses.
            if (imageRec.Orientation.Yaxis.Length > maxY) {
                maxY = imageRec.Orientation.Yaxis.Length;
            }
            x = x + imageRec.Orientation.Xaxis.Length;
            // The rotation is applied after the orientation has been set.
            imageRec.Rotation = rotation;

            if (nbPdfs % 10 == 0) {
                y = y + maxY;
                x = database.Extmin.X;
                maxY = 0;
            }

            btr.AppendEntity(imageRec);
            transaction.AddNewlyCreatedDBObject(imageRec, true);

            if (layer != null) {
                imageRec.Layer = layer;
            }

            // Reactors are enabled and the image is associated with its definition only after both
            // objects are in the database. This links them so the definition tracks the image that
            // uses it.
            RasterImage.EnableReactors(true);
            imageRec.AssociateRasterDef(imageDef);
            return nbPdfs;
        }

        /// <summary>
        /// Reloads the DWG xrefs of the database inside the caller's transaction. With onlyResolved
        /// set, only xrefs whose status is Resolved are reloaded; otherwise every xref node is
        /// included, nested ones too.
        /// </summary>
        public void ReloadXrefs(Database database, Transaction transaction, bool onlyResolved = false) {
            _fc1Logger.Information(FC1LoggerForWhat.HIDDEN, "ExternalReferenceService/ReloadXrefs");
            ObjectIdCollection blockIds = new ObjectIdCollection();

            XrefGraph xg =
                database.GetHostDwgXrefGraph(true);
            // Node 0 of the host xref graph is the host drawing itself, so the loop covers nodes 1
            // to NumNodes - 1. A drawing with no xrefs has one node and skips the loop.
            if (xg.NumNodes - 1 > 0) {
                for (int i = 1; i < xg.NumNodes; i++) {
                    try {
                        XrefGraphNode xrNode =
                            xg.GetXrefNode(i);
                        // The graph can hold block records that are not external references. Those
                        // are skipped, as are ids that do not open as block table records.
                        if (transaction.GetObject(xrNode.BlockTableRecordId, OpenMode.ForWrite) is BlockTableRecord btr && btr.IsFromExternalReference) {
                            if (!onlyResolved || xrNode.XrefStatus == XrefStatus.Resolved) {
                                blockIds.Add(btr.ObjectId);
                            }
                        }
                    } catch { }
                }
            }

            if (blockIds.Count > 0) {
                try {
                    // All collected xrefs are reloaded in a single call. Any exception from the
                    // reload is ignored, so callers cannot tell whether it succeeded.
                    database.ReloadXrefs(blockIds);
                } catch {
                }
            }

            // The id collection is disposed explicitly because ObjectIdCollection holds unmanaged
            // resources.
            blockIds.Dispose();
        }


        /// <summary>
        /// ReloadXrefsAlone - reloads Xrefs without locking document
        /// </summary>
        public void ReloadXrefsAlone(Database database) {
            _fc1Logger.Information(FC1LoggerForWhat.HIDDEN, "ExternalReferenceService/ReloadXrefsAlone");
            ObjectIdCollection blockIds = new ObjectIdCollection();
            // Here the ids are gathered in a transaction of this method's own, which is closed
            // before ReloadXrefs runs, so the caller needs no open transaction. Unlike
            // ReloadXrefs, there is no resolved-only filter: every xref node is collected, nested
            // ones included.
            using (Transaction transaction = database.TransactionManager.StartTransaction()) {
                XrefGraph xg =
                    database.GetHostDwgXrefGraph(true);
                if (xg.NumNodes - 1 > 0) {
                    for (int i = 1; i < xg.NumNodes; i++) {
                        try {
                            XrefGraphNode xrNode =
                                xg.GetXrefNode(i);
                            if (transaction.GetObject(
                                xrNode.BlockTableRecordId, OpenMode.ForWrite) is BlockTableRecord btr &&
                                btr.IsFromExternalReference) {
                                blockIds.Add(btr.ObjectId);
                            }
                        } catch { }
                    }
                }
            }

            if (blockIds.Count > 0) {
                try {
                    database.ReloadXrefs(blockIds);
                } catch {
                }
            }

            blockIds.Dispose();
        }

        /// <summary>
        /// Attaches a DWG as an xref, inserts one block reference into model space with uniform
        /// scale and the given rotation, and then reloads all xrefs of the drawing. The caller's
        /// transaction must be committed for the reference to persist.
        /// </summary>
        public void AttachDwg(Database database, Transaction transaction, string xrefPath, Point3d insertionPoint, double scale, double rotation, string layer) {
            _fc1Logger.Information(FC1LoggerForWhat.HIDDEN, "ExternalReferenceService/AttachDwg " + xrefPath);
            if (!String.IsNullOrEmpty(layer)) { LayerUtils.CreateLayer(database, transaction, layer, false, true, null); }

            // The xref block is named after the cleaned file name with its extension kept.
            // GetFileName keeps the extension, so site.dwg gives a name built from "site.dwg"
            // rather than from "site".
            string xrefName = Path.GetFileName(xrefPath).CleanFileNameAndAccents();
            ObjectId reference = database.AttachXref(xrefPath, xrefName);
            BlockReference blockReference = new BlockReference(insertionPoint, reference) {
                ScaleFactors = new Scale3d(scale, scale, scale),
                Rotation = rotation
            };
            BlockTable blockTable = (BlockTable)transaction.GetObject(database.BlockTableId, OpenMode.ForRead);
            BlockTableRecord modelSpace = (BlockTableRecord)transaction.GetObject(
                blockTable[BlockTableRecord.ModelSpace],
                OpenMode.ForWrite
            );
            modelSpace.AppendEntity(blockReference);
            transaction.AddNewlyCreatedDBObject(blockReference, true);
            // The block record of the new reference is the xref definition created by AttachXref.
            // Its PathName is then set explicitly to the path that was passed in.
            ObjectId id = blockReference.BlockTableRecord;
            if (transaction.GetObject(id, OpenMode.ForRead) is BlockTableRecord btr && btr.IsFromExternalReference) {
                btr.UpgradeOpen();
                btr.PathName = xrefPath;
            }

            // This reloads every xref in the drawing, not only the new one. The layer is assigned
            // last, after the reload.
            ReloadXrefs(database, transaction);
            if (!String.IsNullOrEmpty(layer)) { blockReference.Layer = layer; }
        }

        /// <summary>
        /// Returns the PDF definitions dictionary opened for write, creating it under the
        /// named-objects dictionary when missing. The key comes from
        /// UnderlayDefinition.GetDictionaryKey for PdfDefinition, so it matches the dictionary the
        /// other PDF helpers look up.
        /// </summary>
        private DBDictionary GetPdfDict(Database database, Transaction transaction) {
            DBDictionary nod = (DBDictionary)transaction.GetObject(database.NamedObjectsDictionaryId, OpenMode.ForWrite);
            var acDictName = UnderlayDefinition.GetDictionaryKey(typeof(PdfDefinition));
            if (!nod.Contains(acDictName)) {
                using (DBDictionary pdfDict = new DBDictionary()) {
                    nod.SetAt(acDictName, pdfDict);
                    transaction.AddNewlyCreatedDBObject(pdfDict, true);
                }
            }

            return (DBDictionary)transaction.GetObject(nod.GetAt(acDictName), OpenMode.ForWrite);
        }


        /// <summary>
        /// Attaches a batch of files in one transaction. Files ending in .pdf are attached page by
        /// page through AttachPdf, and every other file goes through AttachPng. All of them share
        /// one running grid and one item counter.
        /// </summary>
        public void EasyAttach(Database database, string[] fileNames) {
            using (Transaction transaction = database.TransactionManager.StartTransaction()) {
                double x = 0;
                double y = 0;
                double maxY = 0;

                // The target PDF height is 20% of the drawing's extents height. For example,
                // extents running from Y = 0 to Y = 50 give a height of 10.
                double height = (database.Extmax.Y - database.Extmin.Y) * 0.2;

                // If the extents are taller than 1e-4, the grid starts at the top-left corner of
                // the extents (Extmin.X, Extmax.Y). Otherwise it starts at the origin.
                if (height > 1e-4) {
                    x = database.Extmin.X;
                    y = database.Extmax.Y;
                }

                BlockTable blockTabel = (BlockTable)transaction.GetObject(database.BlockTableId, OpenMode.ForRead);
                BlockTableRecord btr =
                    (BlockTableRecord)transaction.GetObject(
                        blockTabel[BlockTableRecord.ModelSpace],
                        OpenMode.ForWrite);


                // The counter starts at 1 and is carried through every file. As a result, rows
                // wrap after every ten items counted across the whole batch, not per file.
                int nbPdfs = 1;
                Matrix3d ucs = DrawingUtils.GetUcsMatrix(database);
                Vector3d v = ucs.CoordinateSystem3d.Xaxis.TransformBy(ucs);
                Vector3d vec = ucs.CoordinateSystem3d.Xaxis;
                // The rotation is the angle of the UCS X axis minus the angle of that same axis
                // after being transformed by the UCS matrix. This value is passed unchanged to
                // every attached PDF and image.
                double rotation = Math.Atan2(vec.Y, vec.X) - Math.Atan2(v.Y, v.X);

                foreach (var fileName in fileNames) {
                    // The extension test ignores case through ToLower. A file with no extension,
                    // or any other extension, is handed to AttachPng.
                    if (Path.GetExtension(fileName)?.ToLower() == ".pdf") {
                        DBDictionary pdfDict = GetPdfDict(database, transaction);
                        // A positive height is passed, so only the height of each PDF page is set
                        // and its width follows. No layer is passed, so the items stay on the
                        // current layer.
                        nbPdfs = AttachPdf(database, transaction, fileName, pdfDict, ref maxY, ref x, ref y, btr, ucs, rotation, height, nbPdfs); ;
                    } else {
                        nbPdfs = AttachPng(database, transaction, fileName, ref x, btr, ref y, ref maxY, ucs, rotation, nbPdfs);
                    }
                }
                transaction.Commit();
            }
        }

        /// <summary>
        /// Computes the 2D similarity transform that maps the segment from xrefStart to xrefEnd
        /// onto the segment from newStart to newEnd, and applies it to basePosition. Take xrefStart
        /// (0,0), xrefEnd (1,0), newStart (10,10), newEnd (10,12): then n = 1, m = 2, c = 0, theta
        /// = +π/2 and k = 2, and a base point at (1,0) maps to (10,12).
        /// </summary>
        private static void GetNewPosition(Point3d basePosition, Point3d xrefStart, Point3d xrefEnd,
            Point3d newStart, Point3d newEnd, out double theta, out double k,
            out Point3d position) {
            var v1 = new Point2d(xrefEnd.X - xrefStart.X, xrefEnd.Y - xrefStart.Y);
            var v2 = new Point2d(newEnd.X - newStart.X, newEnd.Y - newStart.Y);
            var v3 = new Point2d(basePosition.X - xrefStart.X, basePosition.Y - xrefStart.Y);
            var n = Math.Sqrt(v1.X * v1.X + v1.Y * v1.Y);
            var m = Math.Sqrt(v2.X * v2.X + v2.Y * v2.Y);
            // c is the cosine of the angle between the two segments, taken as their dot product
            // divided by the product of their lengths.
            var c = (v1.X * v2.X + v2.Y * v1.Y) / (n * m);
            theta = Math.Acos(c);
            // Acos only returns angles from 0 to π. The sign of the 2D cross product restores the
            // direction, so a clockwise turn gives a negative theta.
            if (v1.X * v2.Y - v1.Y * v2.X < 0)
                theta = -theta;

            k = m / n;
            var s = Math.Sin(theta);
            // The offset from xrefStart is rotated by theta, scaled by k, and added to newStart. Z
            // is always set to 0, whatever the Z of the input points.
            position = new Point3d((k * (c * v3.X - s * v3.Y)) + newStart.X, (k * (s * v3.X + c * v3.Y)) + newStart.Y, 0);
        }

        /// <summary>
        /// Used to copy all references in a document processed from a blueprint
        /// </summary>
        private void CopyAndChangeDwgXref(Database database, string newFolder, string originalFolder) {
            // Copies each top-level DWG xref into newFolder under a unique name, repoints the host
            // at the copy, and recurses into each copied drawing, so nested references are copied
            // the same way. The database's own transaction is committed here; the host drawing
            // itself is not saved by this method.
            _fc1Logger.Information(FC1LoggerForWhat.HIDDEN, $"ExternalReferenceService/CopyAndChangeDwgXref {newFolder} <- {originalFolder} ");
            if (database == null) return;
            // Uri needs the trailing backslash to treat newFolder as a folder. Without it,
            // MakeRelativeUri would include the folder's own name in the relative path.
            Uri baseUri = new Uri(newFolder);
            if (!newFolder.EndsWith(@"\"))
                baseUri = new Uri(newFolder + @"\");

            using (Transaction transaction = database.TransactionManager.StartTransaction()) {
                XrefGraph xg = database.GetHostDwgXrefGraph(true);
                if (xg.NumNodes > 1) {
                    for (int i = 1; i < xg.NumNodes; i++) {
                        try {
                            XrefGraphNode xrNode = xg.GetXrefNode(i);
                            // Nested xrefs are skipped here. They are reached when the recursive
                            // call processes the copied parent drawing.
                            if (xrNode.IsNested) continue;
                            if (transaction.GetObject(xrNode.BlockTableRecordId, OpenMode.ForWrite) is BlockTableRecord btr) {
                                if (btr.IsFromExternalReference) {
                                    string xrefPath = btr.PathName;
                                    string sourceFilePath = xrefPath;
                                    // A relative PathName is resolved against originalFolder,
                                    // meaning the folder the drawing was copied from, to find the
                                    // source file.
                                    if (Path.IsPathRooted(xrefPath) == false) {
                                        sourceFilePath = Path.Combine(originalFolder, xrefPath);
                                    }
                                    string originalName = Path.GetFileNameWithoutExtension(xrefPath);
                                    string extention = Path.GetExtension(xrefPath);
                                    // A new GUID makes each copy unique. For example, site.dwg
                                    // becomes "site - " followed by the GUID and ".dwg", and
                                    // repeated runs never overwrite earlier copies.
                                    string newName = $"{originalName} - {Guid.NewGuid()}{extention}";
                                    string newPath = Path.Combine(newFolder, newName);

                                    // The copy sits directly in newFolder, so the path relative to
                                    // that folder is just the new file name. UnescapeDataString
                                    // turns escapes such as %20 back into spaces.
                                    string strFilePath = Uri.UnescapeDataString(baseUri
                                        .MakeRelativeUri(new Uri(newPath)).ToString());

                                    btr.PathName = strFilePath;

                                    // The source drawing is read into a side database without
                                    // opening it in the editor. Its own references are copied with
                                    // the same pair of folders, and it is then saved under the new
                                    // name.
                                    using (Database dbTemp = new Database(false, true)) {
                                        dbTemp.ReadDwgFile(
                                             sourceFilePath,
                                             FileOpenMode.OpenForReadAndAllShare,
                                             false,
                                             ""
                                         );
                                        CopyAndChangeXref(dbTemp, newFolder, originalFolder);
                                        dbTemp.SaveAs(newPath, DwgVersion.Current);
                                    }
                                }
                            }
                        } catch { }
                    }
                }

                transaction.Commit();
            }

        }


        /// <summary>
        /// Copies every file referenced by the dictionary stored under DictKey in the named-objects
        /// dictionary into newFolder, gives each a unique name, and points the definition at the
        /// copy. If the dictionary is missing, the outer catch skips the whole loop and the empty
        /// transaction is still committed.
        /// </summary>
        private void CopyAndChangeImgXref(Database database, string newFolder, string DictKey, string originalFolder) {
            _fc1Logger.Information(FC1LoggerForWhat.HIDDEN, $"ExternalReferenceService/CopyAndChangeImgXref {DictKey} {newFolder} <- {originalFolder} ");
            if (database == null) return;

            using (Transaction transaction = database.TransactionManager.StartTransaction()) {
                try {
                    DBDictionary nod = (DBDictionary)transaction.GetObject(database.NamedObjectsDictionaryId, OpenMode.ForWrite);
                    var dictionary = (DBDictionary)transaction.GetObject(nod.GetAt(DictKey), OpenMode.ForWrite);
                    foreach (DBDictionaryEntry entry in dictionary) {
                        dynamic o = transaction.GetObject(entry.Value, OpenMode.ForWrite);
                        // The dictionary key decides the definition type. ACAD_PDFDEFINITIONS
                        // contains "PDFDEF" and is read as underlay definitions, while
                        // ACAD_IMAGE_DICT is read as raster image definitions. Entries of any
                        // other type become null and are skipped.
                        if (DictKey.Contains("PDFDEF")) {
                            o = o as UnderlayDefinition;
                        } else {
                            o = o as RasterImageDef;
                        }
                        if (o != null) {
                            try {
                                string _cleanFolder = newFolder;
                                // A relative source path is resolved against originalFolder to
                                // locate the file to copy.
                                string cleanSourceFileName = o.SourceFileName;
                                if (!Path.IsPathRooted(cleanSourceFileName)) {
                                    cleanSourceFileName = Path.Combine(originalFolder, cleanSourceFileName);
                                }
                                // The new name keeps the original base name and extension with a
                                // GUID in between. For example, logo.png becomes "logo - "
                                // followed by the GUID and ".png".
                                string newSourceFileName = string.Format("{0} - {1}{2}",
                                    Path.GetFileNameWithoutExtension(o.SourceFileName),
                                    Guid.NewGuid(),
                                    Path.GetExtension(o.SourceFileName)
                                );
                                string fullNewFilePath = Path.Combine(_cleanFolder, newSourceFileName);
                                // A copy that fails (e.g. a missing source) leaves that definition as it
                                // was; the remaining entries are still processed, as for DWG xrefs.
                                System.IO.File.Copy(cleanSourceFileName, fullNewFilePath);
                                // Only the bare file name is stored, not the full path to the
                                // copy.
                                o.SourceFileName = Path.GetFileName(fullNewFilePath);
                            } catch { }
                        }
                    }

                } catch { }
                transaction.Commit();
            }
        }

        /// <summary>
        /// Runs the three copy passes in order: DWG xrefs (recursing into each copied drawing),
        /// then images, then PDF underlays. Each pass opens and commits its own transaction on the
        /// database.
        /// </summary>
        public void CopyAndChangeXref(Database database, string newFolder, string oldFolder) {
            CopyAndChangeDwgXref(database, newFolder, oldFolder);
            CopyAndChangeImgXref(database, newFolder, "ACAD_IMAGE_DICT", oldFolder);
            CopyAndChangeImgXref(database, newFolder, "ACAD_PDFDEFINITIONS", oldFolder);
        }

        /// <summary>
        /// Unloads every top-level DWG xref in one UnloadXrefs call, using the caller's
        /// transaction. Nested xrefs are skipped, and failures are ignored both per node and for
        /// the unload call.
        /// </summary>
        private void UnloadDwgXrefs(Database database, Transaction transaction) {
            _fc1Logger.Information(FC1LoggerForWhat.HIDDEN, "ExternalReferenceService/UnloadDwgXrefs");

            ObjectIdCollection blockIds = new ObjectIdCollection();
            XrefGraph xg = database.GetHostDwgXrefGraph(true);
            if (xg.NumNodes - 1 > 0) {
                for (int i = 1; i < xg.NumNodes; i++) {
                    try {
                        XrefGraphNode xrNode = xg.GetXrefNode(i);
                        if (xrNode.IsNested) continue;
                        if (transaction.GetObject(xrNode.BlockTableRecordId, OpenMode.ForWrite) is BlockTableRecord btr) {
                            if (btr.IsFromExternalReference) {
                                blockIds.Add(btr.ObjectId);
                            }
                        }
                    } catch { }
                }
            }

            if (blockIds.Count > 0) {
                try {
                    database.UnloadXrefs(blockIds);
                } catch { }
            }

        }

        /// <summary>
        /// Unloads every PDF definition in the drawing. If the PDF definitions dictionary is
        /// missing or is not a dictionary, the method returns without doing anything.
        /// </summary>
        private void UnloadPdfXref(Database database, Transaction transaction) {
            _fc1Logger.Information(FC1LoggerForWhat.HIDDEN, "ExternalReferenceService/UnloadPdfXref");
            DBDictionary nod = (DBDictionary)transaction.GetObject(database.NamedObjectsDictionaryId, OpenMode.ForRead);
            var acDictName = UnderlayDefinition.GetDictionaryKey(typeof(PdfDefinition));
            if (!nod.Contains(acDictName)) {
                return;
            }

            if (!(transaction.GetObject(nod.GetAt(acDictName), OpenMode.ForWrite) is DBDictionary dictionary)) {
                return;
            }

            foreach (DBDictionaryEntry entry in dictionary) {
                if (!(transaction.GetObject(entry.Value, OpenMode.ForWrite) is PdfDefinition pdf)) {
                    continue;
                }

                // After a definition is unloaded, its persistent reactors are walked to find the
                // PDF references that use it. Each reference is marked as graphically modified so
                // it redraws without its content.
                pdf.Unload();
                var ids = pdf.GetPersistentReactorIds();
                foreach (ObjectId id in ids) {
                    var obj = transaction.GetObject(id, OpenMode.ForRead);
                    if (obj is PdfReference) {
                        var pdfRef = obj as PdfReference;
                        pdfRef.UpgradeOpen();
                        pdfRef.RecordGraphicsModified(true);
                    }
                }
            }
        }

        /// <summary>
        /// Unloads every raster image definition. If the drawing has no image dictionary, nothing
        /// happens. Unload is called with false for every definition.
        /// </summary>
        private void UnloadPngXref(Database database, Transaction transaction) {
            _fc1Logger.Information(FC1LoggerForWhat.HIDDEN, "ExternalReferenceService/UnloadPngXref");
            ObjectId dictionary = RasterImageDef.GetImageDictionary(database);
            if (dictionary == ObjectId.Null)
                return;

            if (!(transaction.GetObject(dictionary, OpenMode.ForWrite) is DBDictionary drawingSpaceImages))
                return;

            foreach (DBDictionaryEntry entry in drawingSpaceImages) {
                if (transaction.GetObject(entry.Value, OpenMode.ForWrite) is RasterImageDef img) img.Unload(false);
            }
        }

        /// <summary>
        /// Unloads all three kinds of reference in the caller's transaction: DWG xrefs, then PDF
        /// underlays, then raster images.
        /// </summary>
        public void UnloadXRefs(Database database, Transaction transaction) {
            UnloadDwgXrefs(database, transaction);
            UnloadPdfXref(database, transaction);
            UnloadPngXref(database, transaction);
        }

        /// <summary>
        /// Reloads the top-level DWG xrefs whose PathName matches fileList according to
        /// IsFileNameInList. A null list matches every xref. Reload failures are ignored.
        /// </summary>
        private void LoadDwgXrefs(Database database, Transaction transaction, IEnumerable<string> fileList) {
            _fc1Logger.Information(FC1LoggerForWhat.HIDDEN, "ExternalReferenceService/LoadDwgXrefs");

            ObjectIdCollection blockIds = new ObjectIdCollection();
            XrefGraph xg = database.GetHostDwgXrefGraph(true);
            if (xg.NumNodes - 1 > 0) {
                for (int i = 1; i < xg.NumNodes; i++) {
                    try {
                        XrefGraphNode xrNode = xg.GetXrefNode(i);
                        if (xrNode.IsNested) continue;
                        if (transaction.GetObject(xrNode.BlockTableRecordId, OpenMode.ForWrite) is BlockTableRecord btr) {
                            if (btr.IsFromExternalReference) {
                                if (IsFileNameInList(btr.PathName, fileList)) {
                                    blockIds.Add(btr.ObjectId);
                                }
                            }
                        }
                    } catch { }
                }
            }

            if (blockIds.Count > 0) {
                try {
                    database.ReloadXrefs(blockIds);
                } catch { }
            }

        }

        /// <summary>
        /// Loads the PDF definitions whose file matches fileList. Only the file-name part of
        /// SourceFileName is compared, so list entries match by name regardless of folder.
        /// </summary>
        private void LoadPdfXref(Database database, Transaction transaction, IEnumerable<string> fileList) {
            _fc1Logger.Information(FC1LoggerForWhat.HIDDEN, "ExternalReferenceService/LoadPdfXref");
            DBDictionary nod = (DBDictionary)transaction.GetObject(database.NamedObjectsDictionaryId, OpenMode.ForRead);
            var acDictName = UnderlayDefinition.GetDictionaryKey(typeof(PdfDefinition));
            if (!nod.Contains(acDictName)) {
                return;
            }

            if (!(transaction.GetObject(nod.GetAt(acDictName), OpenMode.ForWrite) is DBDictionary dictionary)) {
                return;
            }

            foreach (DBDictionaryEntry entry in dictionary) {
                if (!(transaction.GetObject(entry.Value, OpenMode.ForWrite) is PdfDefinition pdf)) {
                    continue;
                }
                if (IsFileNameInList(Path.GetFileName(pdf.SourceFileName), fileList)) {
                    if (pdf.SourceFileName.StartsWith(" ")) {
                        //CAD bug when filePath begins with "space" does not load
                        pdf.SourceFileName = pdf.SourceFileName.Trim();
                    }
                    // After loading, the references that use this definition are found through its
                    // reactors and marked as modified so that they redraw.
                    pdf.Load("");
                    var ids = pdf.GetPersistentReactorIds();
                    foreach (ObjectId id in ids) {
                        var obj = transaction.GetObject(id, OpenMode.ForRead);
                        if (obj is PdfReference) {
                            var pdfRef = obj as PdfReference;
                            pdfRef.UpgradeOpen();
                            pdfRef.RecordGraphicsModified(true);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Loads the raster image definitions whose file matches fileList. If a load fails on a
        /// relative path, it is retried once with the path resolved against the folder of the
        /// drawing's original file.
        /// </summary>
        private void LoadPngXref(Database database, Transaction transaction, IEnumerable<string> fileList) {
            _fc1Logger.Information(FC1LoggerForWhat.HIDDEN, "ExternalReferenceService/LoadPngXref");
            ObjectId dictionary = RasterImageDef.GetImageDictionary(database);
            if (dictionary == ObjectId.Null)
                return;

            if (!(transaction.GetObject(dictionary, OpenMode.ForWrite) is DBDictionary drawingSpaceImages))
                return;

            foreach (DBDictionaryEntry entry in drawingSpaceImages) {
                if (!(transaction.GetObject(entry.Value, OpenMode.ForWrite) is RasterImageDef img)) {
                    continue;
                }

                var imageFile = img.ActiveFileName;
                // The active (resolved) file name is preferred. The stored source name is used
                // only when no active name is available.
                if (String.IsNullOrEmpty(imageFile)) imageFile = img.SourceFileName;
                if (IsFileNameInList(imageFile, fileList)) {
                    var isLoaded = true;
                    try {
                        img.Load();
                    } catch {
                        isLoaded = false;
                    }

                    // The retry runs only for relative paths. For example, img\a.png in a drawing
                    // saved at C:\proj\x.dwg is retried as C:\proj\img\a.png. The second Load is
                    // not inside a try block, so a failure there propagates out of LoadXRefs.
                    if (!isLoaded && !Path.IsPathRooted(imageFile)) {
                        imageFile = Path.Combine(Path.GetDirectoryName(database.OriginalFileName), imageFile);
                        img.SourceFileName = imageFile;
                        img.Load();
                    }
                }
            }
        }

        /// <summary>
        /// Check if fileName matches an entry of the file list (a null list matches every file)
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="fileList"></param>
        /// <returns></returns>
        private bool IsFileNameInList(string fileName, IEnumerable<string> fileList) {

            // The matching rules are, in order: an exact string match; then, for a relative
            // fileName, a comparison of the file-name parts only; or, for a rooted fileName, a
            // comparison of the full paths. Both fallbacks ignore case. An empty list matches
            // nothing.
            if (fileList == null) return true;
            if (fileList.Contains(fileName)) return true;
            bool res = false;
            // Example: the relative name sub\Plan.DWG matches list entry C:\x\plan.dwg, because
            // Plan.DWG equals plan.dwg when case is ignored. The rooted name C:\a\plan.dwg does
            // not match C:\b\plan.dwg.
            if (!Path.IsPathRooted(fileName)) {
                var name = Path.GetFileName(fileName);
                res = fileList.Select(f => Path.GetFileName(f).Equals(name, StringComparison.InvariantCultureIgnoreCase)).Any(e => e);
            } else {
                res = fileList.Select(f => f.Equals(fileName, StringComparison.InvariantCultureIgnoreCase)).Any(e => e);
            }

            return res;
        }

        /// <summary>
        /// Loads the three kinds of reference in the caller's transaction: DWG xrefs first, then
        /// raster images, then PDF underlays.
        /// </summary>
        public void LoadXRefs(Database database, Transaction transaction, IEnumerable<string> fileList) {
            LoadDwgXrefs(database, transaction, fileList);
            LoadPngXref(database, transaction, fileList);
            LoadPdfXref(database, transaction, fileList);
        }

        /// <summary>
        /// Detach the xrefs of a drawing, whether it is open or closed
        /// </summary>
        /// <param name="filepath">path of the drawing</param>
        public void DetachXRefs(string filepath, IEnumerable<string> fileList = null) {
            // If the drawing is open in the editor, the open document is locked, its references
            // are detached and it is saved under its own name. Otherwise the file is read into a
            // side database, changed and saved back over filepath. Either way, the file on disk is
            // rewritten.
            _fc1Logger.Information(FC1LoggerForWhat.HIDDEN, "ExternalReferenceService/DetachXRefs");
            Document doc = DrawingUtils.IsOpen(filepath);
            if (doc != null) {
                using (doc.LockDocument()) {
                    Database database = doc.Database;
                    using (Transaction transaction = database.TransactionManager.StartTransaction()) {
                        DetachXRefs(database, transaction, fileList);
                        transaction.Commit();
                    }

                    // SaveAs is called with bBakAndRename true and the document's own security
                    // parameters, so the open document keeps its name.
                    doc.Database.SaveAs(doc.Name, true, DwgVersion.Current, doc.Database.SecurityParameters);
                }
            } else {
                // The side database is created without default objects and with no document
                // attached, then filled by reading the file.
                using (Database db = new Database(false, true)) {
                    db.ReadDwgFile(
                        filepath,
                        System.IO.FileShare.ReadWrite,
                        false,
                        ""
                    );
                    using (Transaction transaction = db.TransactionManager.StartTransaction()) {
                        DetachXRefs(db, transaction, fileList);
                        transaction.Commit();
                    }

                    db.SaveAs(filepath, DwgVersion.Current);
                }
            }
        }
        /// <summary>
        /// Detaches DWG xrefs, then PDF underlays, then raster images that match fileList. A null
        /// list detaches every reference.
        /// </summary>
        public void DetachXRefs(Database database, Transaction transaction, IEnumerable<string> fileList) {
            DetachDwgXRefs(database, transaction, fileList);
            DetachPdfXRefs(database, transaction, fileList);
            DetachPngXRefs(database, transaction, fileList);
        }



        /// <summary>
        /// Detaches each top-level DWG xref whose PathName matches fileList. A failure on one node
        /// is ignored and the loop continues with the next.
        /// </summary>
        private void DetachDwgXRefs(Database database, Transaction transaction, IEnumerable<string> fileList) {
            _fc1Logger.Information(FC1LoggerForWhat.HIDDEN, "ExternalReferenceService/DetachDwgXRefs");
            XrefGraph xg = database.GetHostDwgXrefGraph(true);
            if (xg.NumNodes - 1 > 0) {
                for (int i = 1; i < xg.NumNodes; i++) {
                    try {
                        XrefGraphNode xrNode = xg.GetXrefNode(i);
                        if (xrNode.IsNested) continue;
                        if (transaction.GetObject(xrNode.BlockTableRecordId, OpenMode.ForWrite) is BlockTableRecord btr) {
                            if (btr.IsFromExternalReference) {
                                if (IsFileNameInList(btr.PathName, fileList)) {
                                    database.DetachXref(xrNode.BlockTableRecordId);
                                }
                            }
                        }
                    } catch { }
                }

            }

        }

        /// <summary>
        /// Unloads and erases every raster image definition whose active file name matches
        /// fileList. If the match test itself throws, the catch lets execution fall through, so
        /// that definition is detached as well.
        /// </summary>
        private void DetachPngXRefs(Database database, Transaction transaction, IEnumerable<string> fileList) {
            _fc1Logger.Information(FC1LoggerForWhat.HIDDEN, "ExternalReferenceService/DetachPngXRefs");
            ObjectId dictionary = RasterImageDef.GetImageDictionary(database);
            if (dictionary == ObjectId.Null)
                return;

            if (!(transaction.GetObject(dictionary, OpenMode.ForWrite) is DBDictionary drawingSpaceImages))
                return;

            foreach (DBDictionaryEntry entry in drawingSpaceImages) {
                if (!(transaction.GetObject(entry.Value, OpenMode.ForWrite) is RasterImageDef img)) {
                    continue;
                }
                try {
                    if (!IsFileNameInList(img.ActiveFileName, fileList)) { continue; }
                } catch { }

                // The definition is unloaded before it is erased. Only the definitions in the
                // image dictionary are erased here.
                img.Unload(false);
                img.Erase(true);
            }
        }

        /// <summary>
        /// Erases every PDF definition whose active file name matches fileList, together with the
        /// PDF references that use it. As with images, an exception in the match test counts as a
        /// match.
        /// </summary>
        private void DetachPdfXRefs(Database database, Transaction transaction, IEnumerable<string> fileList) {
            _fc1Logger.Information(FC1LoggerForWhat.HIDDEN, "ExternalReferenceService/DetachPdfXRefs");
            DBDictionary nod = (DBDictionary)transaction.GetObject(database.NamedObjectsDictionaryId, OpenMode.ForRead);
            var acDictName = UnderlayDefinition.GetDictionaryKey(typeof(PdfDefinition));
            if (!nod.Contains(acDictName)) {
                return;
            }

            if (!(transaction.GetObject(nod.GetAt(acDictName), OpenMode.ForWrite) is DBDictionary dictionary)) {
                return;
            }

            foreach (DBDictionaryEntry pdfDef in dictionary) {
                if (!(transaction.GetObject(pdfDef.Value, OpenMode.ForWrite) is PdfDefinition pdfDefinition)) {
                    continue;
                }
                try {
                    if (!IsFileNameInList(pdfDefinition.ActiveFileName, fileList)) { continue; }
                } catch { }
                // The references found through the definition's persistent reactors are erased
                // first. The definition itself is erased after them.
                ObjectId[] ids = pdfDefinition.GetPersistentReactorIds();
                foreach (ObjectId id in ids) {
                    var obj = transaction.GetObject(id, OpenMode.ForRead);
                    if (obj is PdfReference) {
                        var pdfRef = obj as PdfReference;
                        pdfRef.UpgradeOpen();
                        pdfRef.Erase(true);
                    }
                }
                pdfDefinition.Erase(true);
            }
        }


        /// <summary>
        /// Makes the paths of all references in a document relative to a folder
        /// </summary>
        /// <param name="database"></param>
        /// <param name="transaction"></param>
        /// <param name="newFolder">folder the paths are made relative to</param>
        public void RelativeXRefs(Database database, Transaction transaction, string newFolder) {
            // The DWG pass also rewrites each referenced drawing on disk, because it recurses into
            // it and saves it in place.
            RelativeDwgXRefs(database, transaction, newFolder);
            RelativePdfXRefs(database, transaction, newFolder);
            RelativePngXRefs(database, transaction, newFolder);
        }


        /// <summary>
        /// For each top-level DWG xref with a rooted PathName, makes the path relative to
        /// newFolder. It then opens the referenced drawing, applies the same treatment to its
        /// references, and saves it back over its source path. Xrefs that already have relative
        /// paths are left as they are.
        /// </summary>
        private void RelativeDwgXRefs(Database database, Transaction transaction, string newFolder) {
            _fc1Logger.Information(FC1LoggerForWhat.HIDDEN, "ExternalReferenceService/RelativeDwgXRefs " + newFolder);
            XrefGraph xg = database.GetHostDwgXrefGraph(true);
            if (xg.NumNodes - 1 > 0) {
                for (int i = 1; i < xg.NumNodes; i++) {
                    try {
                        XrefGraphNode xrNode = xg.GetXrefNode(i);
                        if (xrNode.IsNested) continue;
                        if (transaction.GetObject(xrNode.BlockTableRecordId, OpenMode.ForWrite) is BlockTableRecord btr) {
                            if (btr.IsFromExternalReference && Path.IsPathRooted(btr.PathName)) {
                                string sourceFilePath = btr.PathName;
                                // The original absolute path is kept in sourceFilePath because the
                                // child drawing must be read from it after PathName has been
                                // rewritten. The recursion uses the same newFolder, so nested
                                // paths become relative to that folder, not to the child's own
                                // folder.
                                btr.PathName = AbsoluteToRelative(btr.PathName, newFolder);
                                using (Database dbTemp = new Database(false, true)) {
                                    dbTemp.ReadDwgFile(
                                         sourceFilePath,
                                         System.IO.FileShare.ReadWrite,
                                         false,
                                         ""
                                     );
                                    using (Transaction transactionTemp = dbTemp.TransactionManager.StartTransaction()) {
                                        RelativeXRefs(dbTemp, transactionTemp, newFolder);
                                        transactionTemp.Commit();
                                    }
                                    dbTemp.SaveAs(sourceFilePath, DwgVersion.Current);
                                }
                            }
                        }
                    } catch { }
                }

            }

        }

        /// <summary>
        /// Makes every rooted image source path relative to newFolder and reloads the definition.
        /// Paths that are already relative are not touched.
        /// </summary>
        private void RelativePngXRefs(Database database, Transaction transaction, string newFolder) {
            _fc1Logger.Information(FC1LoggerForWhat.HIDDEN, "ExternalReferenceService/RelativePngXRefs  " + newFolder);
            ObjectId dictionary = RasterImageDef.GetImageDictionary(database);
            if (dictionary == ObjectId.Null)
                return;

            if (!(transaction.GetObject(dictionary, OpenMode.ForWrite) is DBDictionary drawingSpaceImages))
                return;

            foreach (DBDictionaryEntry entry in drawingSpaceImages) {
                if (!(transaction.GetObject(entry.Value, OpenMode.ForWrite) is RasterImageDef img)) {
                    continue;
                }

                if (Path.IsPathRooted(img.SourceFileName)) {
                    img.SourceFileName = AbsoluteToRelative(img.SourceFileName, newFolder);
                    img.Load();
                }
            }
        }

        /// <summary>
        /// Makes every rooted PDF source path relative to newFolder. It does not reload the
        /// definition unless the leading-space case below applies.
        /// </summary>
        private void RelativePdfXRefs(Database database, Transaction transaction, string newFolder) {
            _fc1Logger.Information(FC1LoggerForWhat.HIDDEN, "ExternalReferenceService/RelativePdfXRefs  " + newFolder);
            DBDictionary nod = (DBDictionary)transaction.GetObject(database.NamedObjectsDictionaryId, OpenMode.ForRead);
            var acDictName = UnderlayDefinition.GetDictionaryKey(typeof(PdfDefinition));
            if (!nod.Contains(acDictName)) {
                return;
            }

            if (!(transaction.GetObject(nod.GetAt(acDictName), OpenMode.ForWrite) is DBDictionary dictionary)) {
                return;
            }

            foreach (DBDictionaryEntry entry in dictionary) {
                if (!(transaction.GetObject(entry.Value, OpenMode.ForWrite) is PdfDefinition pdf)) {
                    continue;
                }

                if (Path.IsPathRooted(pdf.SourceFileName)) {
                    pdf.SourceFileName = AbsoluteToRelative(pdf.SourceFileName, newFolder);
                }
                //CAD bug when filePath begins with "space" does not load for relative xref
                if (!pdf.Loaded && pdf.SourceFileName.StartsWith(" ")) {
                    // Both paths point into newFolder. The file there is renamed from its name
                    // with leading spaces to the trimmed name: for example, " plan.pdf" becomes
                    // "plan.pdf". File.Move throws if the trimmed name already exists, and nothing
                    // in this method catches it.
                    string sourcePath = Path.Combine(newFolder, Path.GetFileName(pdf.SourceFileName));
                    string destPath = Path.Combine(newFolder, Path.GetFileName(pdf.SourceFileName.Trim()));
                    System.IO.File.Move(sourcePath, destPath);
                    pdf.SourceFileName = pdf.SourceFileName.Trim();
                    pdf.Load("");
                }
            }
        }

        /// <summary>
        /// Returns filePath relative to the folder relativeTo, using URI arithmetic. An empty or
        /// null folder returns the path unchanged. For example, with folder C:\proj,
        /// C:\proj\img\a.png becomes img/a.png and C:\other\b.png becomes ../other/b.png. The
        /// separators in the result are forward slashes.
        /// </summary>
        private string AbsoluteToRelative(string filePath, string relativeTo) {
            if (String.IsNullOrEmpty(relativeTo)) { return filePath; }
            var folderPath = relativeTo;
            Uri baseUri = new Uri(folderPath);
            if (!folderPath.EndsWith(@"\"))
                baseUri = new Uri(folderPath + @"\");

            return Uri.UnescapeDataString(
                baseUri.MakeRelativeUri(new Uri(filePath)).ToString()
            );
        }

        /// <summary>
        /// Downloads a QR code image generated for url from a fixed web service and attaches it as
        /// a square raster image, width by width, with its lower-left corner at location in the
        /// given block. The url is appended as it is, with no encoding.
        /// </summary>
        public void AttachQrCode(Database database, Transaction transaction,
           BlockTableRecord btr, string url, Point3d location, double width) {
            _fc1Logger.Information(FC1LoggerForWhat.HIDDEN, "ExternalReferenceService/AttachQrCode  " + url);
            string keyName = "FC_QR";
            string baseUrl = "http://chart.apis.google.com/chart?cht=qr&chs=500x500&chl=";
            string dynamicUrl = url;
            ObjectId dictionary = RasterImageDef.GetImageDictionary(database);

            if (dictionary.IsNull)
                dictionary = RasterImageDef.CreateImageDictionary(database);

            DBDictionary drawingSpaceImages = (DBDictionary)transaction.GetObject(dictionary, OpenMode.ForRead);
            // Each QR image gets a fresh key, FC_QR followed by a GUID, so repeated calls never
            // collide in the image dictionary.
            string imageKey = keyName + Guid.NewGuid().ToString();

            RasterImageDef imageDef = new RasterImageDef();
            // The image is downloaded before anything is added to the drawing. A failed download
            // throws here and leaves the drawing unchanged.
            string fileName = GetLocalFileSource(baseUrl + dynamicUrl);
            imageDef.SourceFileName = fileName;
            imageDef.Load();

            drawingSpaceImages.UpgradeOpen();
            ObjectId imageDefId = drawingSpaceImages.SetAt(imageKey, imageDef);
            transaction.AddNewlyCreatedDBObject(imageDef, true);

            RasterImage imageRec = new RasterImage();
            imageRec.ImageDefId = imageDefId;
            imageRec.ShowImage = true;
            // Both axes are set to length width, which places the image as a square. No rotation
            // or layer is applied.
            imageRec.Orientation =
                new CoordinateSystem3d(
                    location,
                    new Vector3d(width, 0, 0),
                    new Vector3d(0, width, 0)
                );

            btr.AppendEntity(imageRec);
            transaction.AddNewlyCreatedDBObject(imageRec, true);

            RasterImage.EnableReactors(true);
            imageRec.AssociateRasterDef(imageDef);
        }

        /// <summary>
        /// Downloads url into the user's AppData\Local\Temp folder under a new GUID file name with
        /// no extension, and returns that full path. Download errors are thrown to the caller, and
        /// the file is not deleted afterwards.
        /// </summary>
        private string GetLocalFileSource(string url) {
            string destFilePath =
                Path.Combine(
                    Path.Combine(
                        Environment.GetFolderPath(Environment.SpecialFolder.UserProfile),
                        "AppData", "Local", "Temp"), Guid.NewGuid().ToString()
                );

            WebClient WC = new WebClient();
            WC.DownloadFile(url, destFilePath);
            return destFilePath;
        }

        /// <summary>
        /// Fills origin, width and height for a PDF reference, a raster image, or a block reference
        /// whose block comes from an xref, and returns true. For any other object it returns false
        /// and leaves the ref arguments untouched.
        /// </summary>
        public bool GetPositionAndDimension(Transaction transaction, DBObject dbObject,
            ref Point3d origin, ref double width, ref double height) {
            if (dbObject is PdfReference pdfReference) {
                width = pdfReference.Width;
                height = pdfReference.Height;
                origin = pdfReference.Position;
                return true;
            } else if (dbObject is RasterImage rasterImage) {
                width = rasterImage.Width;
                height = rasterImage.Height;
                origin = rasterImage.Position;
                return true;
            } else if (dbObject is BlockReference blockReference && ((BlockTableRecord)transaction.GetObject(
                blockReference.BlockTableRecord, OpenMode.ForRead)).IsFromExternalReference) {
                // For an xref block, the axis-aligned geometric extents are used. The origin is
                // the lower-left corner, and width and height are the box's X and Y spans.
                Extents3d extents3D = blockReference.GeometricExtents;
                Point3d upperCorner = extents3D.MaxPoint;
                Point3d lowerCorner = extents3D.MinPoint;
                width = upperCorner.X - lowerCorner.X;
                height = upperCorner.Y - lowerCorner.Y;
                origin = lowerCorner;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Merges the DWG, image and PDF path maps into one dictionary. DWG entries are keyed by
        /// block name, while image and PDF entries are keyed by path. ToDictionary throws if the
        /// same key appears in more than one of the maps.
        /// </summary>
        public Dictionary<string, string> GeXrefsPath(Database database, bool onlyResolved = false) {
            _fc1Logger.Information(FC1LoggerForWhat.HIDDEN, "ExternalReferenceService/GeXrefsPath");
            if (database == null) return new Dictionary<string, string>();
            return GetDwgXrefsPath(database, onlyResolved)
                .Concat(GetImgXrefsPath(database))
                .Concat(GetPdfXrefsPath(database)).ToDictionary(x => x.Key, x => x.Value);
        }

        /// <summary>
        /// Maps each top-level xref block name to the absolute path of its file. Relative paths are
        /// resolved against the folder of the drawing's original file. With onlyResolved set,
        /// unresolved xrefs are left out.
        /// </summary>
        public Dictionary<string, string> GetDwgXrefsPath(Database database, bool onlyResolved = false) {
            _fc1Logger.Information(FC1LoggerForWhat.HIDDEN, "ExternalReferenceService/GetDwgXrefsPath ");
            Dictionary<string, string> dwgXrefsPath = new Dictionary<string, string>();

            if (database == null) return dwgXrefsPath;

            string originalFolder = Path.GetDirectoryName(database.OriginalFileName);

            using (Transaction transaction = database.TransactionManager.StartTransaction()) {
                XrefGraph xg = database.GetHostDwgXrefGraph(true);
                if (xg.NumNodes > 1) {
                    for (int i = 1; i < xg.NumNodes; i++) {
                        try {
                            XrefGraphNode xrNode = xg.GetXrefNode(i);
                            if (xrNode.IsNested) continue;
                            if (transaction.GetObject(xrNode.BlockTableRecordId, OpenMode.ForRead) is BlockTableRecord btr) {
                                if (btr.IsFromExternalReference && (btr.IsResolved || !onlyResolved)) {
                                    string xrefPath = btr.PathName;
                                    if (Path.IsPathRooted(xrefPath) == false) {
                                        xrefPath = Path.Combine(originalFolder, xrefPath);
                                    }
                                    // Dictionary.Add throws on a duplicate block name. The
                                    // per-node catch then skips that node, so the first path
                                    // recorded for a name is kept.
                                    dwgXrefsPath.Add(btr.Name, xrefPath);
                                }
                            }
                        } catch { }
                    }
                }

                transaction.Commit();
            }
            return dwgXrefsPath;
        }

        /// <summary>
        /// Collects the file paths of all PDF definitions, with each path used as both key and
        /// value, so duplicates collapse into one entry. A drawing without the PDF definitions
        /// dictionary returns an empty map.
        /// </summary>
        public Dictionary<string, string> GetPdfXrefsPath(Database database) {
            _fc1Logger.Information(FC1LoggerForWhat.HIDDEN, "ExternalReferenceService/GetPdfXrefsPath ");
            Dictionary<string, string> pdfXrefsPath = new Dictionary<string, string>();

            if (database == null) return pdfXrefsPath;

            using (Transaction transaction = database.TransactionManager.StartTransaction()) {
                try {
                    DBDictionary nod = (DBDictionary)transaction.GetObject(database.NamedObjectsDictionaryId, OpenMode.ForRead);
                    var dictionary = (DBDictionary)transaction.GetObject(nod.GetAt("ACAD_PDFDEFINITIONS"), OpenMode.ForRead);

                    foreach (DBDictionaryEntry entry in dictionary) {
                        if (transaction.GetObject(entry.Value, OpenMode.ForRead) is UnderlayDefinition img) {
                            try {
                                // If ActiveFileName cannot be read, the stored SourceFileName is
                                // recorded instead.
                                pdfXrefsPath[img.ActiveFileName] = img.ActiveFileName;
                            } catch (System.Exception) {
                                pdfXrefsPath[img.SourceFileName] = img.SourceFileName;
                            }
                        }
                    }
                } catch { }
                transaction.Commit();
            }
            return pdfXrefsPath;
        }

        /// <summary>
        /// Collects the active file names of all raster image definitions as keys and values. A
        /// missing image dictionary, or a failure on any entry, ends the collection and returns
        /// whatever was gathered up to that point.
        /// </summary>
        public Dictionary<string, string> GetImgXrefsPath(Database database) {
            _fc1Logger.Information(FC1LoggerForWhat.HIDDEN, "ExternalReferenceService/GetImgXrefsPath ");
            Dictionary<string, string> imgXrefsPath = new Dictionary<string, string>();

            if (database == null) return imgXrefsPath;

            using (Transaction transaction = database.TransactionManager.StartTransaction()) {
                try {
                    DBDictionary nod = (DBDictionary)transaction.GetObject(database.NamedObjectsDictionaryId, OpenMode.ForRead);
                    var dictionary = (DBDictionary)transaction.GetObject(nod.GetAt("ACAD_IMAGE_DICT"), OpenMode.ForRead);

                    foreach (DBDictionaryEntry entry in dictionary) {
                        if (transaction.GetObject(entry.Value, OpenMode.ForRead) is RasterImageDef img) {
                            imgXrefsPath[img.ActiveFileName] = img.ActiveFileName;
                        }
                    }
                } catch { }

                transaction.Commit();
            }
            return imgXrefsPath;
        }

        /// <summary>
        /// Returns true when the file is used as a blueprint by some layer other than the given
        /// one: by the master layer when the given layer is not the master, or by any secondary
        /// layer whose Id differs. A blueprint counts as matching on either its current or its
        /// original full path.
        /// </summary>
        public bool IsXrefInAnotherLayer(FileInfo fileInfo, Folder folder, Layer layer) {
            bool isInAnotherLayer = false;
            if (!(layer is MasterLayer) && folder.Zoning.MasterLayer.blueprints.FirstOrDefault(
                f => f.FileInfo.FullName == fileInfo.FullName || f.OriginalFileInfo.FullName == fileInfo.FullName) != null) {
                isInAnotherLayer = true;
            }

            foreach (SecondaryLayer secondaryLayer in folder.Zoning.SecondaryLayers) {
                if (!(secondaryLayer.Id == layer.Id)) {
                    if (secondaryLayer.blueprints.FirstOrDefault(
                        f => f.FileInfo.FullName == fileInfo.FullName || f.OriginalFileInfo.FullName == fileInfo.FullName) != null) {
                        isInAnotherLayer = true;
                    }
                }
            }

            return isInAnotherLayer;
        }

        /// <summary>
        /// Reconciles the drawing's references with the blueprints of the given layer. It builds
        /// the list of files the layer should hold, saves it through the layer service, and, when
        /// some reference matches no blueprint, repoints the references to the master layer's
        /// blueprint files. It returns whether any reference was unknown.
        /// </summary>
        public bool ResolveBlueprintReferences(Project project, Folder folder, Database database, Layer layer) {
            _fc1Logger.Information(FC1LoggerForWhat.HIDDEN, $"ExternalReferenceService/ResolveBlueprintReferences folder={folder.Id}");
            bool hasUnknownXref = false;
            List<Blueprint> blueprints = layer.blueprints;
            Dictionary<string, string> xrefsPath = GeXrefsPath(database);
            List<FileInfo> fileInfos = new List<FileInfo>();

            foreach (var xrefPath in xrefsPath) {
                FileInfo fileInfo = new FileInfo(xrefPath.Value);
                // A referenced file that no longer exists is matched by file name alone against
                // the layer's blueprints. On a match, the blueprint's current file is kept and the
                // other checks are skipped.
                if (!fileInfo.Exists) {
                    Blueprint sameNameBlueprint = blueprints.FirstOrDefault(f => f.FileInfo.Name == fileInfo.Name);
                    if (sameNameBlueprint != null) {
                        fileInfos.Add(sameNameBlueprint.FileInfo);
                        continue;
                    }
                }

                // Files already used by another layer are left out of this layer's list.
                if (!IsXrefInAnotherLayer(fileInfo, folder, layer)) {
                    Blueprint blueprint = blueprints.FirstOrDefault(
                        f => f.FileInfo.FullName == fileInfo.FullName || f.OriginalFileInfo.FullName == fileInfo.FullName);
                    if (blueprint == null) {
                        hasUnknownXref = true;
                    }
                    // A matched blueprint contributes its original file, while an unknown
                    // reference contributes its own path and sets the flag.
                    fileInfos.Add(blueprint == null ? new FileInfo(fileInfo.FullName) : blueprint.OriginalFileInfo);
                }
            }

            if (fileInfos.Any()) {
                // Master layers are saved through EditMasterPlan. Every other layer is cast to
                // SecondaryLayer and saved through EditLayer under its current name.
                if (layer is MasterLayer) {
                    _layerService.EditMasterPlan(project, folder, fileInfos);
                } else {
                    _layerService.EditLayer(project, folder, (SecondaryLayer)layer, layer.Name, fileInfos);
                }
            }

            if (hasUnknownXref) {
                // The repointing runs in one transaction in the order DWG, then images, then PDF.
                // DWG paths are resolved against the folder of the drawing's original file.
                using (Transaction transaction = database.TransactionManager.StartTransaction()) {
                    string folderPath = Path.GetDirectoryName(database.OriginalFileName);
                    ResolveDwgXrefs(folder, database, transaction, folderPath);
                    ResolveImageXrefs(folder, database, transaction);
                    ResolvePdfXrefs(folder, database, transaction);
                    transaction.Commit();
                }
            }

            return hasUnknownXref;
        }

        /// <summary>
        /// After a drawing has been duplicated, this finds the master-layer blueprints whose
        /// original file is no longer referenced, resets their original file to their current file,
        /// and makes the drawing's relative references absolute against the folder of the first
        /// such file. If every blueprint is still referenced, the drawing is not touched.
        /// </summary>
        public void ResolveBlueprintReferencesAfterDuplicate(Project project, Folder folder, Database database) {
            _fc1Logger.Information(FC1LoggerForWhat.HIDDEN, $"ExternalReferenceService/ResolveBlueprintReferencesAfterDuplicate folder={folder.Id}");
            Dictionary<string, string> xrefsPath = GeXrefsPath(database);
            List<Blueprint> blueprints = folder.Zoning.MasterLayer.blueprints;
            List<FileInfo> unreferencedFiles = new List<FileInfo>();
            List<string> unreferencedPaths = new List<string>();
            string folderPath;

            foreach (Blueprint blueprint in blueprints) {
                bool isReferenced = false;
                foreach (var xrefPath in xrefsPath) {
                    // The match compares exact strings against the resolved paths from
                    // GeXrefsPath, so a difference in case counts as unreferenced.
                    if (xrefPath.Value == blueprint.OriginalFileInfo.FullName) {
                        isReferenced = true;
                    }
                }

                if (!isReferenced && !unreferencedFiles.Contains(blueprint.OriginalFileInfo)) {
                    unreferencedFiles.Add(blueprint.FileInfo);
                    blueprint.OriginalFileInfo = blueprint.FileInfo;
                    unreferencedPaths.Add(blueprint.OriginalFileInfo.FullName);
                }
            }

            if (!unreferencedPaths.Any()) return;

            // Only the folder of the first unreferenced file is used, even when several were
            // found.
            folderPath = unreferencedPaths.First();
            folderPath = Path.GetDirectoryName(folderPath);
            using (Transaction transaction = database.TransactionManager.StartTransaction()) {
                AbsoluteXRefs(database, transaction, folderPath);
                transaction.Commit();
            }
        }

        /// <summary>
        /// Repoints each PDF definition whose active file is the original file of a master-layer
        /// blueprint to that blueprint's current file, and reloads it. A failure on one entry is
        /// ignored, and a missing dictionary leaves the method with nothing to do.
        /// </summary>
        private static void ResolvePdfXrefs(Folder folder, Database database, Transaction transaction) {
            _fc1Logger.Information(FC1LoggerForWhat.HIDDEN, $"ExternalReferenceService/ResolvePdfXrefs folder={folder.Id}");
            DBDictionary dictionary = null;
            try {
                DBDictionary nod = (DBDictionary)transaction.GetObject(database.NamedObjectsDictionaryId, OpenMode.ForRead);
                dictionary = (DBDictionary)transaction.GetObject(nod.GetAt("ACAD_PDFDEFINITIONS"), OpenMode.ForRead);
            } catch { }

            if (dictionary != null) {
                foreach (DBDictionaryEntry entry in dictionary) {
                    if (transaction.GetObject(entry.Value, OpenMode.ForWrite) is UnderlayDefinition pdf) {
                        try {
                            FileInfo fileInfo = new FileInfo(pdf.ActiveFileName);
                            Blueprint blueprint = folder.Zoning.MasterLayer.blueprints.FirstOrDefault(b => b.OriginalFileInfo.FullName == fileInfo.FullName);
                            if (blueprint != null) {
                                pdf.SourceFileName = blueprint.FileInfo.FullName;
                                pdf.Load("");
                            }
                        } catch { }
                    }
                }
            }
        }

        /// <summary>
        /// Does the same for raster image definitions: the source is switched from the blueprint's
        /// original file to its current file and reloaded. Here there is no per-entry catch, so a
        /// failing entry stops the loop and propagates.
        /// </summary>
        private static void ResolveImageXrefs(Folder folder, Database database, Transaction transaction) {
            _fc1Logger.Information(FC1LoggerForWhat.HIDDEN, $"ExternalReferenceService/ResolveImageXrefs folder={folder.Id}");
            DBDictionary dictionary = null;
            try {
                DBDictionary nod = (DBDictionary)transaction.GetObject(database.NamedObjectsDictionaryId, OpenMode.ForRead);
                dictionary = (DBDictionary)transaction.GetObject(nod.GetAt("ACAD_IMAGE_DICT"), OpenMode.ForRead);
            } catch { }

            if (dictionary != null) {
                foreach (DBDictionaryEntry entry in dictionary) {
                    if (transaction.GetObject(entry.Value, OpenMode.ForWrite) is RasterImageDef img) {
                        FileInfo fileInfo = new FileInfo(img.ActiveFileName);
                        Blueprint blueprint = folder.Zoning.MasterLayer.blueprints.FirstOrDefault(b => b.OriginalFileInfo.FullName == fileInfo.FullName);
                        if (blueprint != null) {
                            img.SourceFileName = blueprint.FileInfo.FullName;
                            img.Load();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// For each resolved top-level DWG xref whose file is a master-layer blueprint's original,
        /// this points the xref at the blueprint's current file. It also rewrites that file so that
        /// its own references are copied next to it, then reloads all repointed xrefs together.
        /// </summary>
        private void ResolveDwgXrefs(Folder folder, Database database, Transaction transaction, string folderPath) {
            _fc1Logger.Information(FC1LoggerForWhat.HIDDEN, $"ExternalReferenceService/ResolveDwgXrefs folder={folder.Id}");
            XrefGraph xg = database.GetHostDwgXrefGraph(true);
            if (xg.NumNodes > 1) {
                ObjectIdCollection blockIds = new ObjectIdCollection();
                for (int i = 1; i < xg.NumNodes; i++) {
                    try {
                        XrefGraphNode xrNode = xg.GetXrefNode(i);
                        if (xrNode.IsNested) continue;
                        if (transaction.GetObject(xrNode.BlockTableRecordId, OpenMode.ForWrite) is BlockTableRecord btr
                            && btr.IsFromExternalReference && btr.IsResolved) {
                            string xrefPath = btr.PathName;
                            // Relative xref paths are resolved against folderPath before they are
                            // compared with the blueprints' original full paths.
                            if (Path.IsPathRooted(xrefPath) == false) {
                                xrefPath = Path.Combine(folderPath, xrefPath);
                            }

                            FileInfo fileInfo = new FileInfo(xrefPath);
                            Blueprint blueprint = folder.Zoning.MasterLayer.blueprints.FirstOrDefault(b => b.OriginalFileInfo.FullName == fileInfo.FullName);
                            if (blueprint != null) {
                                btr.PathName = blueprint.FileInfo.FullName;
                                // The record is queued for reload as soon as its path changes.
                                // This happens even if rewriting the blueprint file below fails.
                                blockIds.Add(btr.ObjectId);
                                using (Database dbTemp = new Database(false, true)) {
                                    dbTemp.ReadDwgFile(
                                         blueprint.FileInfo.FullName,
                                         FileOpenMode.OpenForReadAndAllShare,
                                         false,
                                         ""
                                     );
                                    string newFolder = Path.GetDirectoryName(blueprint.FileInfo.FullName);
                                    string originalFolder = Path.GetDirectoryName(blueprint.OriginalFileInfo.FullName);
                                    // The blueprint drawing's references are copied from the
                                    // original blueprint folder into the current blueprint folder,
                                    // with the same GUID naming as CopyAndChangeXref.
                                    CopyAndChangeXref(dbTemp, newFolder, originalFolder);
                                    // The drawing is read in whole and its file released, so
                                    // the existing file can be deleted before SaveAs writes the
                                    // updated drawing to the same path.
                                    dbTemp.CloseInput(true);
                                    System.IO.File.Delete(blueprint.FileInfo.FullName);
                                    dbTemp.SaveAs(blueprint.FileInfo.FullName, DwgVersion.Current);
                                }
                            }
                        }
                    } catch { }
                }

                // The reload is not wrapped in a catch, so a failure here propagates out through
                // ResolveBlueprintReferences.
                if (blockIds.Count > 0) {
                    database.ReloadXrefs(blockIds);
                }
            }
        }


        /// <summary>
        /// Zooms the view on the first PDF reference or block reference found in model space. If
        /// zooming on one entity throws, the next candidate is tried; after the first success the
        /// loop stops. Any block reference qualifies, not only xrefs.
        /// </summary>
        public void ZoomXref(Document document, Database database) {
            _fc1Logger.Information(FC1LoggerForWhat.HIDDEN, "ExternalReferenceService/ZoomXref");
            using (var transaction = database.TransactionManager.StartTransaction()) {
                var block = (BlockTable)transaction.GetObject(
                    database.BlockTableId, OpenMode.ForRead);
                ObjectId btrId = block[BlockTableRecord.ModelSpace];
                BlockTableRecord btr = transaction.GetObject(btrId, OpenMode.ForRead) as BlockTableRecord;
                if (btr == null) return;

                foreach (var btrObj in btr) {
                    Entity ed = transaction.GetObject(btrObj, OpenMode.ForRead) as Entity;
                    if (ed is PdfReference) {
                        try {
                            _drawingDisplayService.ZoomOnObject(document, ed.ObjectId);
                            break;
                        } catch {
                        }
                    } else if (ed is BlockReference) {
                        try {
                            _drawingDisplayService.ZoomOnObject(document, ed.ObjectId);
                            break;
                        } catch {
                        }
                    }
                }
                transaction.Commit();
            }

        }

        /// <summary>
        /// Makes relative references absolute against newFolder in the caller's transaction: DWG
        /// xrefs first, then PDF underlays, then raster images.
        /// </summary>
        public void AbsoluteXRefs(Database database, Transaction transaction, string newFolder) {
            AbsoluteDwgXRefs(database, transaction, newFolder);
            AbsolutePdfXRefs(database, transaction, newFolder);
            AbsolutePngXRefs(database, transaction, newFolder);
        }

        /// <summary>
        /// Rewrites every top-level DWG xref with a relative PathName as newFolder combined with
        /// that path. Only the xrefs whose new file exists are then reloaded, in one call that has
        /// no catch.
        /// </summary>
        private void AbsoluteDwgXRefs(Database database, Transaction transaction, string newFolder) {
            _fc1Logger.Information(FC1LoggerForWhat.HIDDEN, "ExternalReferenceService/AbsoluteDwgXRefs " + newFolder);
            ObjectIdCollection blockIds = new ObjectIdCollection();
            XrefGraph xg = database.GetHostDwgXrefGraph(true);
            if (xg.NumNodes - 1 > 0) {
                for (int i = 1; i < xg.NumNodes; i++) {
                    try {
                        XrefGraphNode xrNode = xg.GetXrefNode(i);
                        if (xrNode.IsNested) continue;
                        if (transaction.GetObject(xrNode.BlockTableRecordId, OpenMode.ForWrite) is BlockTableRecord btr) {
                            if (btr.IsFromExternalReference && !Path.IsPathRooted(btr.PathName)) {
                                string xrefPath = btr.PathName;
                                xrefPath = Path.Combine(newFolder, xrefPath);
                                btr.PathName = xrefPath;
                                // The path is rewritten even when the file is missing, but only
                                // existing files are queued for reload.
                                if (System.IO.File.Exists(xrefPath)) {
                                    blockIds.Add(btr.ObjectId);
                                }
                            }
                        }
                    } catch { }
                }
            }

            if (blockIds.Count > 0) {
                database.ReloadXrefs(blockIds);
            }
        }

        /// <summary>
        /// Makes every relative image source path absolute against newFolder and reloads that
        /// definition. A load failure is not caught here.
        /// </summary>
        private void AbsolutePngXRefs(Database database, Transaction transaction, string newFolder) {
            _fc1Logger.Information(FC1LoggerForWhat.HIDDEN, "ExternalReferenceService/AbsolutePngXRefs  " + newFolder);
            ObjectId dictionary = RasterImageDef.GetImageDictionary(database);
            if (dictionary == ObjectId.Null)
                return;

            if (!(transaction.GetObject(dictionary, OpenMode.ForWrite) is DBDictionary drawingSpaceImages))
                return;

            foreach (DBDictionaryEntry entry in drawingSpaceImages) {
                if (!(transaction.GetObject(entry.Value, OpenMode.ForWrite) is RasterImageDef img)) {
                    continue;
                }

                if (!Path.IsPathRooted(img.SourceFileName)) {
                    img.SourceFileName = Path.Combine(newFolder, img.SourceFileName);
                    img.Load();
                }
            }
        }

        /// <summary>
        /// Makes every relative PDF source path absolute against newFolder. Unlike the image pass,
        /// the definitions are not reloaded.
        /// </summary>
        private void AbsolutePdfXRefs(Database database, Transaction transaction, string newFolder) {
            _fc1Logger.Information(FC1LoggerForWhat.HIDDEN, "ExternalReferenceService/AbsolutePdfXRefs  " + newFolder);
            DBDictionary nod = (DBDictionary)transaction.GetObject(database.NamedObjectsDictionaryId, OpenMode.ForRead);
            var acDictName = UnderlayDefinition.GetDictionaryKey(typeof(PdfDefinition));
            if (!nod.Contains(acDictName)) {
                return;
            }

            if (!(transaction.GetObject(nod.GetAt(acDictName), OpenMode.ForWrite) is DBDictionary dictionary)) {
                return;
            }

            foreach (DBDictionaryEntry entry in dictionary) {
                if (!(transaction.GetObject(entry.Value, OpenMode.ForWrite) is PdfDefinition pdf)) {
                    continue;
                }

                if (!Path.IsPathRooted(pdf.SourceFileName)) {
                    pdf.SourceFileName = Path.Combine(newFolder, pdf.SourceFileName);
                }
            }
        }


        #region Blueprint



        /// <summary>
        /// Reorders model space so that reference entities sit at the bottom of the draw order and
        /// the zoning hatches sit below them. The method opens and commits its own transaction.
        /// </summary>
        public void BackXrefs(Database database, Zoning zoning) {
            using (Transaction transaction = database.TransactionManager.StartTransaction()) {
                ObjectIdCollection objectIdCollection = new ObjectIdCollection();

                BlockTableRecord blockTableRecord =
                                        (BlockTableRecord)transaction.GetObject(
                                            SymbolUtilityServices.GetBlockModelSpaceId(database), OpenMode.ForWrite);
                DrawOrderTable drawOrderTable = (DrawOrderTable)transaction.GetObject(blockTableRecord.DrawOrderTableId, OpenMode.ForWrite);

                ObjectId btrId = ((BlockTable)transaction.GetObject(database.BlockTableId, OpenMode.ForRead))[BlockTableRecord.ModelSpace];
                BlockTableRecord btr = transaction.GetObject(btrId, OpenMode.ForRead) as BlockTableRecord;
                if (btr == null) return;

                // Every PDF reference and every block reference in model space is collected,
                // whether or not the block comes from an xref.
                foreach (var btrObj in btr) {
                    Entity ed = transaction.GetObject(btrObj, OpenMode.ForRead) as Entity;
                    if (ed is PdfReference || ed is BlockReference) {
                        objectIdCollection.Add(ed.ObjectId);
                    }
                }

                if (objectIdCollection.Count > 0) {
                    drawOrderTable.MoveToBottom(objectIdCollection);
                }


                // The second MoveToBottom runs after the first, so the sector hatch and zone
                // outline hatches end up beneath all the references. Reversing the two calls would
                // put the references below the hatches.
                objectIdCollection = new ObjectIdCollection();
                if (zoning.Sector != null) {
                    var id = DrawingUtils.GetObjectId(database, zoning.Sector.HatchId);
                    if (id != ObjectId.Null) { objectIdCollection.Add(id); }
                }

                foreach (var z in zoning.Zones) {
                    var id = DrawingUtils.GetObjectId(database, z.OutlineHatchId);
                    if (id != ObjectId.Null) { objectIdCollection.Add(id); }
                }

                if (objectIdCollection.Count > 0) {
                    drawOrderTable.MoveToBottom(objectIdCollection);
                }

                transaction.Commit();
            }
        }

        /// <summary>
        /// Returns the id of a block reference to the xref whose file path, resolved against the
        /// folder of the drawing's original file and normalized by FileInfo, equals xrefName
        /// exactly. If nothing matches, or any step throws, it returns ObjectId.Null.
        /// </summary>
        public ObjectId GetXrefBlock(Database database, string xrefName) {
            ObjectId objectId = ObjectId.Null;
            string originalFolder = Path.GetDirectoryName(database.OriginalFileName);

            using (Transaction transaction = database.TransactionManager.StartTransaction()) {
                try {
                    ObjectId btrId = database.BlockTableId;
                    // The block table is opened through ObjectId.GetObject, which relies on the
                    // top transaction, here the one started just above.
                    foreach (ObjectId id in (BlockTable)btrId.GetObject(OpenMode.ForRead)) {
                        var btr = transaction.GetObject(id, OpenMode.ForRead) as BlockTableRecord;
                        if (btr == null) continue;
                        if (btr.IsFromExternalReference) {
                            string path = btr.PathName;
                            if (Path.IsPathRooted(path) == false) {
                                path = Path.Combine(originalFolder, path);
                            }

                            FileInfo f = new FileInfo(path);
                            if (f.FullName == xrefName) {
                                // Only direct references are requested, and the first one is
                                // taken. If several xref records match, the last one checked wins.
                                // An xref with no references throws at index 0, which the catch
                                // turns into Null.
                                var blockIds = btr.GetBlockReferenceIds(true, false);
                                objectId = (transaction.GetObject(blockIds[0], OpenMode.ForRead)).ObjectId;
                            }
                        }
                    }

                } catch (System.Exception) {

                }
                transaction.Commit();
            }

            return objectId;
        }

        /// <summary>
        /// Copies the rotation, position and scale of one block reference onto another, in a
        /// transaction of its own. If either id is null, the method returns without opening
        /// anything.
        /// </summary>
        public void CopyInfoFromXref(Database database, ObjectId originId, ObjectId destinationId) {
            if (originId == ObjectId.Null || destinationId == ObjectId.Null) {
                return;
            }


            using (Transaction transaction = database.TransactionManager.StartTransaction()) {
                var bref = transaction.GetObject(originId, OpenMode.ForRead) as BlockReference;
                var breff = transaction.GetObject(destinationId, OpenMode.ForWrite) as BlockReference;
                breff.Rotation = bref.Rotation;
                breff.Position = bref.Position;
                breff.ScaleFactors = bref.ScaleFactors;
                transaction.Commit();
            }
        }


        #endregion
    }
}
