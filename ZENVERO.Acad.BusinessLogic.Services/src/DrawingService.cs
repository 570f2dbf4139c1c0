/*
 * Wraps AutoCAD document and database work for a plugin that keeps plan drawings, their external
 * references and observation markers in step with a project model. Most public methods look for
 * the drawing among open documents first: if it is open they lock the document, run one
 * transaction on its database and save it in place, and otherwise they read the file into a side
 * database, run the same transaction and save it back to the same path. Reference attach, detach,
 * reload, relative-path and path-copy work is delegated to the external reference service, while
 * purging and zooming go to the clean and display services. Observation and form markers are
 * placed as attributed blocks at positions that are fractions of the first reference found in
 * model space, with the vertical fraction flipped. Those fractions are turned back into model
 * coordinates when a marker is moved.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using ZENVERO.Acad.Utils;
using ZENVERO.BusinessLogic.Services;
using ZENVERO.BusinessLogic.Services.Interfaces;
using ZENVERO.BusinessLogic.Utils.Helpers;
using ZENVERO.Models.Models;
using BELNOVIK.Switch.Utils.Extensions;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using AcAp = Autodesk.AutoCAD.ApplicationServices.Core.Application;
using Color = Autodesk.AutoCAD.Colors.Color;
using Exception = Autodesk.AutoCAD.Runtime.Exception;

namespace ZENVERO.Acad.BusinessLogic.Services
{
    /// <summary>
    /// Holds no drawing state of its own; every call reaches the current AutoCAD session through
    /// the document manager and the injected services.
    /// </summary>
    public class DrawingService : ZENVERO.Acad.BusinessLogic.Services.Interfaces.IDrawingService
    {
        /// <summary>
        /// Injected collaborators kept for the object's lifetime: the reference service does the
        /// per-type xref work, the display and clean services zoom and purge, the logger records
        /// each public call, and the context service supplies the cache folder that holds the
        /// working viewer drawing.
        /// </summary>
        private readonly ZENVERO.Acad.BusinessLogic.Services.Interfaces.IExternalReferenceService _externalReferenceService;
        private readonly ZENVERO.Acad.BusinessLogic.Services.Interfaces.IDrawingDisplayService _drawingDisplayService; 
        private readonly ZENVERO.Acad.BusinessLogic.Services.Interfaces.IDrawingCleanService _drawingCleanService;
        private readonly IFC1Logger _fc1Logger;
        private readonly IPluginContextService _pluginContextService;

        public DrawingService(
           ZENVERO.Acad.BusinessLogic.Services.Interfaces.IExternalReferenceService externalReferenceService,
           ZENVERO.Acad.BusinessLogic.Services.Interfaces.IDrawingDisplayService drawingDisplayService,
           ZENVERO.Acad.BusinessLogic.Services.Interfaces.IDrawingCleanService drawingCleanService,
           IFC1Logger fC1Logger, 
           IPluginContextService pluginContextService)
        {
            // Stores the injected services as given; none are checked here, so a missing one only
            // fails on the first method that uses it.
            _externalReferenceService = externalReferenceService;
            _drawingDisplayService = drawingDisplayService;
            _drawingCleanService = drawingCleanService;
            _fc1Logger = fC1Logger;
            _pluginContextService = pluginContextService;
        }

        /// <summary>
        /// Returns the open document for the path, activating an already open copy instead of
        /// opening it twice, or null when the file does not exist. With canRecovery false any
        /// AutoCAD runtime error from opening is rethrown; with it true the error is logged and
        /// AutoCAD's recovery is run on the same path.
        /// </summary>
        public Autodesk.AutoCAD.ApplicationServices.Document OpenDwg(string dwgPath, bool canRecovery = false)
        {
            // A missing file gives null rather than an exception, which is why the callers below
            // test the result for null.
            if (!File.Exists(dwgPath)) { return null; }

            DocumentCollection acDocMgr = AcAp.DocumentManager;

            // Check if the document is already open
            foreach (Document openDoc in acDocMgr)
            {
                // The path is compared as an exact string with the resolved path of each open
                // database, so the caller should pass the path in the form that resolution
                // produces.
                if (DrawingUtils.GetRealPath(openDoc.Database) == dwgPath)
                {
                    acDocMgr.MdiActiveDocument = openDoc;
                    return acDocMgr.MdiActiveDocument;
                }
            }
            // Open the document
            try
            {
                _fc1Logger.Information(FC1LoggerForWhat.ACAD, $"DrawingService/OpenDwg open {dwgPath}");
                // The false argument opens the drawing for writing, which the lock-and-transaction
                // callers need in order to change and save it.
                return acDocMgr.Open(dwgPath, false);
            }
            catch (Autodesk.AutoCAD.Runtime.Exception pe)
            {
                // Without recovery the caller sees the original runtime exception; other exception
                // types are never caught here.
                if (!canRecovery)
                    throw;

                _fc1Logger.Error(FC1LoggerForWhat.ACAD, pe, dwgPath);
                // After recovery whichever document is then active is returned.
                acDocMgr.AppContextRecoverDocument(dwgPath);
                return acDocMgr.MdiActiveDocument;
            }
        }

        /// <summary>
        /// Finds an open document whose original file name equals the path, ignoring case; any
        /// error while walking the collection is swallowed and reported as not open.
        /// </summary>
        private Document IsDwgOpen(string path)
        {
            try
            {
                foreach (Document item in AcAp.DocumentManager)
                {
                    // Unlike OpenDwg this compares the stored original file name,
                    // case-insensitively, rather than the resolved path.
                    if (item.Database.OriginalFileName.Equals(path, StringComparison.InvariantCultureIgnoreCase))
                    {
                        return item;
                    }
                }
            }
            catch { }
            return null;
        }

        /// <summary>
        /// Shows a drawing, PDF or image inside a working copy of the bundled viewer drawing,
        /// replacing whatever reference the viewer held before and zooming to its extents.
        /// </summary>
        public void DwgInViewer(string tmpPath, string xrefPath)
        {
            _fc1Logger.Information(FC1LoggerForWhat.ACAD, $"DrawingService/DwgInViewer file={xrefPath}");

            bool needAttachXRef = false;
            string viewerPath = FileUtils.GetResourceFilePath("Viewer.dwg");
            // A fresh copy of the viewer template overwrites tmpPath whenever the file is missing
            // or is not already open, so an open viewer keeps its current document and a closed
            // one is reset.
            if (File.Exists(tmpPath) == false || IsDwgOpen(tmpPath) == null)
            {
                File.Copy(viewerPath, tmpPath, true);
                needAttachXRef = true;
            }
            // OpenDwg either activates the open viewer or opens the new copy; it returns null only
            // when tmpPath does not exist, which the copy above rules out on the first pass.
            var doc = OpenDwg(tmpPath);

            using (DocumentLock? dblock = doc.LockDocument())
            {
                // With cleanBefore true every existing reference is detached first, so the viewer
                // only ever shows the one requested file, inserted at the origin with scale 1 and
                // no rotation and placed on no named layer.
                AttachXRef(doc, xrefPath, new Point3d(0, 0, 0), 1, 0, null, true);
                _drawingDisplayService.ZoomAll(doc);
            }
            string extension = System.IO.Path.GetExtension(xrefPath);
            // The repeat runs only after a fresh copy of the viewer was made; on the second pass
            // the viewer is already open, so no copy is made and needAttachXRef stays false, which
            // stops further repeats.
            if (needAttachXRef && extension != null && extension.Equals(".pdf", StringComparison.InvariantCultureIgnoreCase))
            {
                //First time the pdf seems to be not well displayed so we have to reload it
                DwgInViewer(tmpPath, xrefPath);
            }
        }

        /// <summary>
        /// Closes the first open document whose original file name matches the path, ignoring case,
        /// and throws away its unsaved changes.
        /// </summary>
        public void CloseIfOpen(string filePath)
        {
            _fc1Logger.Information(FC1LoggerForWhat.ACAD, $"DrawingService/CloseIfOpen file={filePath}");

            foreach (Document openDoc in AcAp.DocumentManager)
            {
                if (openDoc.Database.OriginalFileName.Equals(filePath, StringComparison.InvariantCultureIgnoreCase))
                {
                    // Stopping at the first match also means the document collection is not walked
                    // further after one of its members has been closed.
                    openDoc.CloseAndDiscard();
                    break;
                }
            }
        }

        /// <summary>
        /// Creates a new drawing either as a copy of a template file opened at filePath, or from
        /// the acadiso.dwt template as an unsaved document made active.
        /// </summary>
        public Document CreateDwg(string filePath, string templatePath)
        {
            _fc1Logger.Information(FC1LoggerForWhat.ACAD, $"DrawingService/CreateDwg file={filePath}");

            Document d;
            if (!string.IsNullOrEmpty(templatePath))
            {
                // File.Copy without overwrite throws when filePath already exists, so this branch
                // only creates new files.
                File.Copy(templatePath, filePath);
                d = AcAp.DocumentManager.Open(filePath, false);
            }
            else
            {
                // In this branch filePath is not used, so the new document keeps the default name
                // until it is saved.
                d = AcAp.DocumentManager.Add("acadiso.dwt");
                AcAp.DocumentManager.MdiActiveDocument = d;
            }

            return d;
        }

        /// <summary>
        /// Attaches each listed file to model space inside the caller's transaction, choosing the
        /// attach call by extension: .dwg as a drawing reference, .pdf as a PDF underlay, and any
        /// other extension as a raster image.
        /// </summary>
        private void AttachNewXrefs(Database database, Transaction transaction, IEnumerable<string> FileList)
        {
            _fc1Logger.Information(FC1LoggerForWhat.ACAD, $"DrawingService/AttachNewXrefs");

            foreach (string file in FileList)
            {
                string extension = Path.GetExtension(file);
                // Extensions are compared ignoring case, so a file named PLAN.DWG also takes the
                // drawing branch.
                if (string.Compare(extension, ".dwg", StringComparison.InvariantCultureIgnoreCase) == 0)
                {
                    _externalReferenceService.AttachDwg(database, transaction, file, new Point3d(0, 0, 0), 1, 0, "XREF");
                }
                else if (string.Compare(extension, ".pdf", StringComparison.InvariantCultureIgnoreCase) == 0)
                {
                    //if PDF is selected
                    BlockTable ? acBlkTbl = transaction.GetObject(database.BlockTableId, OpenMode.ForRead) as BlockTable;
                    // Model space is opened for write because the PDF and image attach calls
                    // receive it as the record to append the new entity to.
                    BlockTableRecord ? acBlkTblRec = transaction.GetObject(acBlkTbl[BlockTableRecord.ModelSpace], OpenMode.ForWrite) as BlockTableRecord;
                    Matrix3d matUcsToWcsforInsertion = DrawingUtils.GetUcsMatrix(database);
                    double xref_rotation = 0;
                    double xref_x = 0;
                    double xref_y = 0;
                    // The PDF is placed at the origin with zero rotation; the ref coordinates and
                    // rotation start at zero and may be updated by the service.
                    _externalReferenceService.AttachPdf(database, transaction, file, null, ref xref_rotation, ref xref_x, ref xref_y, acBlkTblRec, matUcsToWcsforInsertion, 0, 1, 0, "XREF");
                }
                else
                {
                    // The fallback branch treats anything that is not .dwg or .pdf as an image, so
                    // unknown extensions also reach AttachPng.
                    BlockTable? acBlkTbl;
                    BlockTableRecord? acBlkTblRec;
                    acBlkTbl = transaction.GetObject(database.BlockTableId, OpenMode.ForRead) as BlockTable;
                    acBlkTblRec = transaction.GetObject(acBlkTbl[BlockTableRecord.ModelSpace], OpenMode.ForWrite) as BlockTableRecord;
                    Matrix3d matUcsToWcsforInsertion = DrawingUtils.GetUcsMatrix(database);
                    double xref_rotation = 0, xref_w = 0, xref_h = 0;
                    // Width and height start at zero and are passed by reference, so the service
                    // can report the size it used.
                    _externalReferenceService.AttachPng(database, transaction, file, ref xref_rotation, acBlkTblRec, ref xref_w, ref xref_h, matUcsToWcsforInsertion, 0, 0, "XREF");
                }
            }
        }

        /// <summary>
        /// Public entry that adds the files to the drawing at dwwPath, working on the open document
        /// when there is one and on a side database otherwise, then saving in either case.
        /// </summary>
        public void AttachNewXrefs(string dwwPath, IEnumerable<string> fileList)
        {
            _fc1Logger.Information(FC1LoggerForWhat.ACAD, $"DrawingService/AttachNewXrefs");

            // Whether the document is open decides who owns the database: an open document keeps
            // it, while the side database below is disposed when the using block ends.
            var doc = DrawingUtils.IsOpen(dwwPath);
            // If the drawing is opened in the CAD, then work on its database
            if (doc != null)
            {
                using (doc.LockDocument())
                {
                    var database = doc.Database;
                    using (Transaction transaction = database.TransactionManager.StartTransaction())
                    {
                        AttachNewXrefs(database, transaction, fileList);
                        transaction.Commit();
                    }
                    _externalReferenceService.ReloadXrefsAlone(database);
                    // The reload runs after the attach transaction is committed, so it sees the
                    // new references, and the save writes to the document's own name in the newest
                    // format with its existing security settings.
                    doc.Database.SaveAs(doc.Name, true, DwgVersion.Newest, doc.Database.SecurityParameters);
                }
            }
            // If the drawing is not opened then
            else
            {
                // The side database is created without a default drawing and without a document,
                // so the file content loaded next is its only content.
                using (Database database = new Database(false, true))
                {
                    // FileShare.ReadWrite lets the file be read while other processes still have
                    // it open.
                    database.ReadDwgFile(dwwPath, FileShare.ReadWrite, false, "");
                    using (Transaction transaction = database.TransactionManager.StartTransaction())
                    {
                        AttachNewXrefs(database, transaction, fileList);
                        transaction.Commit();
                    }
                    // Saving back to the same path overwrites the source file with the fixed DWG
                    // version used by every side-database save in this class.
                    database.SaveAs(dwwPath, DwgVersion.AC1032);
                }
            }
        }

        /// <summary>
        /// Runs three separate transactions so the optional detach and the attach are committed
        /// before the references are reloaded. The document's own Database stays open.
        /// </summary>
        public void AttachXRef(Document document, string xrefPath, Point3d insertionPoint, double scale, double rotation, string layer, bool cleanBefore = false)
        {
            _fc1Logger.Information(FC1LoggerForWhat.ACAD, $"DrawingService/AttachXRef");

            // The document lock covers all three transactions, so nothing else can change the
            // drawing between detach, attach and reload.
            using (DocumentLock? dblock = document.LockDocument())
            {
                Database database = document.Database;
                {
                    // With cleanBefore the detach transaction passes null as the file list to the
                    // reference service.
                    if (cleanBefore)
                    {
                        using (Transaction transaction = database.TransactionManager.StartTransaction())
                        {
                            // This first transaction is committed before the attach so that the
                            // attach works on a drawing that no longer holds the removed
                            // references.
                            _externalReferenceService.DetachXRefs(database, transaction, null);
                            transaction.Commit();
                        }
                    }
                    using (Transaction transaction = database.TransactionManager.StartTransaction())
                    {
                        // The extension decides between drawing reference, PDF underlay and raster
                        // image, as in the private AttachNewXrefs, but here the caller's point,
                        // rotation and layer are used instead of fixed values.
                        string extension = Path.GetExtension(xrefPath);
                        if (string.Compare(extension, ".dwg", StringComparison.InvariantCultureIgnoreCase) == 0)
                        {
                            _externalReferenceService.AttachDwg(database, transaction, xrefPath, insertionPoint, scale, rotation, null);
                        }
                        else if (string.Compare(extension, ".pdf", StringComparison.InvariantCultureIgnoreCase) == 0)
                        {
                            //if PDF is selected
                            BlockTable? acBlkTbl = transaction.GetObject(database.BlockTableId, OpenMode.ForRead) as BlockTable;
                            BlockTableRecord? acBlkTblRec = transaction.GetObject(acBlkTbl[BlockTableRecord.ModelSpace], OpenMode.ForWrite) as BlockTableRecord;
                            Matrix3d matUcsToWcsforInsertion = DrawingUtils.GetUcsMatrix(database);
                            double xref_x = insertionPoint.X;
                            double xref_y = insertionPoint.Y;
                            double xref_rotation = 0;
                            // For PDFs the insertion point goes in as ref X and Y values and the
                            // caller's rotation is passed alongside them.
                            _externalReferenceService.AttachPdf(database, transaction, xrefPath, null, ref xref_rotation, ref xref_x, ref xref_y, acBlkTblRec, matUcsToWcsforInsertion, rotation, 1, 0, null);
                        }
                        else
                        {
                            BlockTable? acBlkTbl;
                            BlockTableRecord? acBlkTblRec;
                            acBlkTbl = transaction.GetObject(database.BlockTableId, OpenMode.ForRead) as BlockTable;
                            acBlkTblRec = transaction.GetObject(acBlkTbl[BlockTableRecord.ModelSpace], OpenMode.ForWrite) as BlockTableRecord;
                            Matrix3d matUcsToWcsforInsertion = DrawingUtils.GetUcsMatrix(database);
                            double xref_rotation = 0, xref_w = 0, xref_h = 0;
                            // For images the caller's rotation and layer are passed through, and
                            // the reported width and height are left unused afterwards.
                            _externalReferenceService.AttachPng(database, transaction, xrefPath, ref xref_rotation, acBlkTblRec, ref xref_w, ref xref_h, matUcsToWcsforInsertion, rotation, 0, null);
                        }
                        transaction.Commit();
                    }

                    // The reload needs its own transaction after the attach commit so the newly
                    // attached reference is resolved.
                    using (Transaction transaction = database.TransactionManager.StartTransaction())
                    {
                        _externalReferenceService.ReloadXrefs(database, transaction, false);
                        transaction.Commit();
                    }
                }
            }
        }

        /// <summary>
        /// Rewrites the references of an already loaded database from oldFolder to newFolder
        /// through the reference service, then reloads them in a transaction so the new paths take
        /// effect.
        /// </summary>
        public void CopyAndChangeXrefs(Database database, string newFolder, string oldFolder)
        {
            _fc1Logger.Information(FC1LoggerForWhat.ACAD, $"DrawingService/CopyAndChangeXrefs");

            // This call runs outside any transaction started here; only the reload below is
            // wrapped in one.
            _externalReferenceService.CopyAndChangeXref(database, newFolder, oldFolder);

            using (Transaction transaction = database.TransactionManager.StartTransaction())
            {
                _externalReferenceService.ReloadXrefs(database, transaction, false);
                transaction.Commit();
            }
        }

        /// <summary>
        /// Copies a file to newName; for drawings the copy is written through a side database so
        /// its references are moved from the source folder to the target folder, while any other
        /// file type is copied byte for byte.
        /// </summary>
        public void CopyAndChangeXrefs(string originalPath, string newName)
        {
            _fc1Logger.Information(FC1LoggerForWhat.ACAD, $"DrawingService/CopyAndChangeXrefs for {originalPath} to {newName}");

            string newFolder = Path.GetDirectoryName(newName);
            string oldFolder = Path.GetDirectoryName(originalPath);
            // Only a .dwg extension, in any case, takes the database route; PDFs and images are
            // copied unchanged.
            if (string.Compare(Path.GetExtension(originalPath), ".dwg", StringComparison.InvariantCultureIgnoreCase) == 0)
            {
                using (Database database = new Database(false, true))
                {
                    database.ReadDwgFile(originalPath, FileOpenMode.OpenForReadAndAllShare, false, "");
                    CopyAndChangeXrefs(database, newFolder, oldFolder);
                    // The old target is removed before SaveAs writes the new file; File.Delete
                    // does nothing when the target is missing.
                    File.Delete(newName);
                    database.SaveAs(newName, DwgVersion.AC1032);
                }
            }
            else
            {
                // The true argument overwrites an existing target.
                File.Copy(originalPath, newName, true);
            }
        }

        /// <summary>
        /// Deletes a file and, for drawings, every image, PDF and drawing it references, following
        /// drawing references recursively; every delete error is swallowed.
        /// </summary>
        public void DeleteFileAndXRef(string originalPath)
        {
            _fc1Logger.Information(FC1LoggerForWhat.ACAD, $"DrawingService/DeleteFileAndXRef for {originalPath}");

            if (File.Exists(originalPath))
            {
                // Non-drawing files are simply deleted and the method returns, which is also how
                // referenced images reached through recursion would end.
                if (string.Compare(Path.GetExtension(originalPath), ".dwg", StringComparison.InvariantCultureIgnoreCase) != 0)
                {
                    try
                    {
                        File.Delete(originalPath);
                    }
                    catch { }
                    return;
                }
                Dictionary<string, string> xrefDwg = new Dictionary<string, string>();
                Dictionary<string, string> xrefPNG = new Dictionary<string, string>();
                Dictionary<string, string> xrefPDF = new Dictionary<string, string>();
                // The reference paths are read into the dictionaries while the side database is
                // open, and the database is disposed before any file is deleted, so it no longer
                // holds the drawing.
                using (Database database = new Database(false, true))
                {
                    database.ReadDwgFile(originalPath, FileOpenMode.OpenForReadAndAllShare, false, "");

                    // Creates the list of DWG Xrefs
                    xrefDwg = _externalReferenceService.GetDwgXrefsPath(database, false);
                    xrefPNG = _externalReferenceService.GetImgXrefsPath(database);
                    xrefPDF = _externalReferenceService.GetPdfXrefsPath(database);
                }

                // Deletes the drawing
                try
                {
                    // The drawing is deleted before its children are visited; if a chain of
                    // references leads back to it, the recursive call finds the file gone and
                    // stops, so circular references end.
                    File.Delete(originalPath);
                }
                catch { }

                // Deletes all img.
                foreach (KeyValuePair<string, string> pair in xrefPNG)
                {
                    // Each dictionary value is used as the file path to delete; a failure on one
                    // file does not stop the rest.
                    try
                    {
                        File.Delete(pair.Value);
                    }
                    catch { }
                }
                // Deletes all pdf.
                foreach (KeyValuePair<string, string> pair in xrefPDF)
                {
                    try
                    {
                        File.Delete(pair.Value);
                    }
                    catch { }
                }

                // Recursive call
                foreach (KeyValuePair<string, string> pair in xrefDwg)
                {
                    // For example, if the drawing references B.dwg, the recursive call deletes
                    // B.dwg and its own references, and the delete below then finds nothing to
                    // remove.
                    var sparePath = pair.Value;
                    DeleteFileAndXRef(sparePath);
                    //at the end, delete parent xref and it is the responsibility to delete their folder at the end.
                    try
                    {
                        // File.Delete does not throw for a file that is already gone, so this
                        // second delete after recursion is harmless.
                        File.Delete(pair.Value);
                    }
                    catch { }
                }
            }
        }

        /// <summary>
        /// Closes the drawing through DrawingUtils before deleting it so an open document does not
        /// keep the file in use; nothing happens when the file is missing.
        /// </summary>
        public void DeleteDrawing(string filePath)
        {
            _fc1Logger.Information(FC1LoggerForWhat.ACAD, $"DrawingService/DeleteDrawing for {filePath}");

            if (File.Exists(filePath))
            {
                // The false argument is passed to CloseDwg as given; a failure here propagates
                // before the delete is attempted.
                DrawingUtils.CloseDwg(filePath, false);
                File.Delete(filePath);
            }
        }

        /// <summary>
        /// Replaces the loaded references of a drawing with the blueprints of the folder's selected
        /// layers, inside the caller's transaction.
        /// </summary>
        private void LoadXRefs(Database database, Transaction transaction, Folder folder)
        {
            _fc1Logger.Information(FC1LoggerForWhat.ACAD, $"load xrefs for folder {folder.Name} / {folder.Id}");

            // All references are unloaded first so that blueprints of layers no longer selected
            // stop showing.
            _externalReferenceService.UnloadXRefs(database, transaction);

            List<string> fileList = new List<string>();
            // The master layer counts only when it exists and is selected; its blueprint paths are
            // added as they are, without removing duplicates within it.
            if (folder.Zoning.MasterLayer != null && folder.Zoning.MasterLayer.IsSelected)
            {
                fileList.AddRange(folder.Zoning.MasterLayer.blueprints.Select(b => b.FileInfo.FullName).ToList());
            }
            foreach (var sl in folder.Zoning.SecondaryLayers)
            {
                if (sl.IsSelected)
                {
                    foreach (string file in sl.blueprints.Select(b => b.FileInfo.FullName).ToList())
                    {
                        // Secondary layers add only paths not already in the list; for example
                        // master [a, b] and secondary [b, c] give [a, b, c].
                        if (!fileList.Contains(file))
                        {
                            fileList.Add(file);
                        }
                    }
                }
            }
            // An empty list is passed on as is when no layer is selected, so the drawing ends with
            // everything unloaded.
            _externalReferenceService.LoadXRefs(database, transaction, fileList);
        }

        /// <summary>
        /// Applies the folder's layer selection to its zoning drawing, saving the drawing and, when
        /// it is open, regenerating the display.
        /// </summary>
        public void LoadXRefs(Folder folder)
        {
            _fc1Logger.Information(FC1LoggerForWhat.ACAD, $"load xrefs for {folder.Name} / {folder.Id}");

            string dwgPath = folder.Zoning.DrawingFile.FullName;
            // The zoning drawing path comes from the folder, so the folder must have a zoning with
            // a drawing file.
            Document doc = DrawingUtils.IsOpen(dwgPath);

            // If the drawing is not opened then load the Xrefs with a side database
            if (doc == null)
            {
                // Side-database path for a closed drawing: load, apply, commit, overwrite the
                // file.
                using (Database database = new Database(false, true))
                {
                    database.ReadDwgFile(dwgPath, FileShare.ReadWrite, false, "");
                    using (Transaction transaction = database.TransactionManager.StartTransaction())
                    {
                        LoadXRefs(database, transaction, folder);
                        transaction.Commit();
                    }
                    database.SaveAs(dwgPath, DwgVersion.AC1032);
                }
            }
            else
            {
                using (DocumentLock? dblock = doc.LockDocument())
                {
                    var database = doc.Database;
                    using (Transaction transaction = database.TransactionManager.StartTransaction())
                    {
                        LoadXRefs(database, transaction, folder);
                        transaction.Commit();
                    }
                    // After the save, Regen and UpdateScreen redraw the open document so the
                    // loaded and unloaded references are shown at once.
                    doc.Database.SaveAs(doc.Name, true, DwgVersion.Newest, doc.Database.SecurityParameters);
                    doc.Editor.Regen();
                    doc.Editor.UpdateScreen();
                }
            }
        }

        /// <summary>
        /// Detaches the given files from the folder's zoning drawing; when fileList is null, every
        /// blueprint of the given layer is detached instead, so layer is used only in that case.
        /// </summary>
        public void DetachXRefs(Folder folder, Layer layer, IEnumerable<string> fileList = null)
        {
            _fc1Logger.Information(FC1LoggerForWhat.ACAD, $"DetachXRefs for {folder.Name} / {folder.Id}");

            // An empty list is kept as given and not replaced by the layer's blueprints.
            if (fileList == null)
            {
                //build list of all files of the layer
                fileList = layer.blueprints.Select(b => b.FileInfo.FullName).ToList();
            }
            // As in the other folder methods, the open document is preferred over a side database,
            // and the drawing is saved in both cases.
            string dwgPath = folder.Zoning.DrawingFile.FullName;
            Document doc = DrawingUtils.IsOpen(dwgPath);
            // If the drawing is not opened then delete the Xrefs with transaction
            if (doc == null)
            {
                using (Database database = new Database(false, true))
                {
                    database.ReadDwgFile(dwgPath, FileShare.ReadWrite, false, "");
                    using (Transaction transaction = database.TransactionManager.StartTransaction())
                    {
                        _externalReferenceService.DetachXRefs(database, transaction, fileList);
                        transaction.Commit();
                    }
                    database.SaveAs(dwgPath, DwgVersion.AC1032);
                }
            }
            // If the drawing is opened in the CAD, then work on its database
            else
            {
                using (DocumentLock? dblock = doc.LockDocument())
                {
                    var database = doc.Database;
                    using (Transaction transaction = database.TransactionManager.StartTransaction())
                    {
                        _externalReferenceService.DetachXRefs(database, transaction, fileList);
                        transaction.Commit();
                    }
                    doc.Database.SaveAs(doc.Name, true, DwgVersion.Newest, doc.Database.SecurityParameters);
                }
            }
        }

        /// <summary>
        /// Closes, without saving, a drawing and every drawing it references, following references
        /// recursively; missing files and non-drawing files are ignored.
        /// </summary>
        public void CloseFileAndXRef(string originalPath)
        {
            _fc1Logger.Information(FC1LoggerForWhat.ACAD, $"CloseFileAndXRef for {originalPath}");

            if (!File.Exists(originalPath))
            {
                return;
            }
            if (string.Compare(Path.GetExtension(originalPath), ".dwg", StringComparison.InvariantCultureIgnoreCase) != 0)
            {
                return;
            }
            // References are read from a side database so the list is available even when the
            // drawing itself is not open.
            Dictionary<string, string> xrefDwg = new Dictionary<string, string>();
            using (Database database = new Database(false, true))
            {
                database.ReadDwgFile(originalPath, FileOpenMode.OpenForReadAndAllShare, false, "");

                // Creates the list of DWG Xrefs
                xrefDwg = _externalReferenceService.GetDwgXrefsPath(database, false);
            }

            try
            {
                // Closing discards unsaved changes in the open document, and any error from it is
                // rethrown unchanged.
                CloseIfOpen(originalPath);
            }
            catch
            {
                throw;
            }

            // Recursive call
            foreach (KeyValuePair<string, string> pair in xrefDwg)
            {
                // Each referenced drawing is handled the same way, so nested references are closed
                // as well.
                var sparePath = pair.Value;
                CloseFileAndXRef(sparePath);
            }
        }

        /// <summary>
        /// Reports whether the file can be read as a drawing by loading it into a side database
        /// that is disposed at once; any exception gives false.
        /// </summary>
        public bool CanDwgBeOpened(string filename)
        {
            try
            {
                using (Database database = new Database(false, true))
                {
                    // A failure can come from a missing file, an unreadable format or a sharing
                    // conflict, and all of these are reported the same way.
                    database.ReadDwgFile(filename, FileShare.ReadWrite, false, "");
                }
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Rewrites the zoning drawing's references as paths relative to the drawing's own folder
        /// and saves it.
        /// </summary>
        public void ChangeXRefToRelative(Folder folder)
        {
            _fc1Logger.Information(FC1LoggerForWhat.ACAD, $"ChangeXRefToRelative for {folder.Id}");

            string dwgPath = folder.Zoning.DrawingFile.FullName;
            Document doc = DrawingUtils.IsOpen(dwgPath);
            // If the drawing is not opened then make the Xrefs relative with a side database
            if (doc == null)
            {
                using (Database database = new Database(false, true))
                {
                    database.ReadDwgFile(dwgPath, FileShare.ReadWrite, false, "");
                    using (Transaction transaction = database.TransactionManager.StartTransaction())
                    {
                        // The base folder is the directory of the zoning drawing, so the relative
                        // paths are computed from there.
                        _externalReferenceService.RelativeXRefs(database, transaction, Path.GetDirectoryName(dwgPath));
                        transaction.Commit();
                    }
                    database.SaveAs(dwgPath, DwgVersion.AC1032);
                }
            }
            // If the drawing is opened in the CAD, then work on its database
            else
            {
                // Activates the drawing
                if (!doc.IsActive)
                {
                    // Activating the document is attempted but any error is ignored, and the lock
                    // and transaction still proceed.
                    try
                    {
                        AcAp.DocumentManager.MdiActiveDocument = doc;
                    }
                    catch (System.Exception) { }
                }
                using (DocumentLock? dblock = doc.LockDocument())
                {
                    var database = doc.Database;
                    using (Transaction transaction = database.TransactionManager.StartTransaction())
                    {
                        _externalReferenceService.RelativeXRefs(database, transaction, Path.GetDirectoryName(dwgPath));
                        transaction.Commit();
                    }
                    doc.Database.SaveAs(doc.Name, true, DwgVersion.Newest, doc.Database.SecurityParameters);
                    doc.Editor.Regen();
                    doc.Editor.UpdateScreen();
                }
            }
        }

        /// <summary>
        /// Moves every reference, image and underlay in the zoning drawing below the other model
        /// space entities in draw order and saves the drawing.
        /// </summary>
        public void SendXrefsToBack(Zoning zoning)
        {
            _fc1Logger.Information(FC1LoggerForWhat.ACAD, $"SendXrefsToBack for {zoning.DrawingFile.FullName}");

            string dwgPath = zoning.DrawingFile.FullName;
            Document doc = DrawingUtils.IsOpen(dwgPath);
            // If the drawing is not opened then reorder the Xrefs with a side database
            if (doc == null)
            {
                using (Database database = new Database(false, true))
                {
                    database.ReadDwgFile(dwgPath, FileShare.ReadWrite, false, "");
                    using (Transaction transaction = database.TransactionManager.StartTransaction())
                    {
                        SendXrefsToBack(database, transaction);
                        transaction.Commit();
                    }
                    database.SaveAs(dwgPath, DwgVersion.AC1032);
                }
            }
            // If the drawing is opened in the CAD, then work on its database
            else
            {
                using (DocumentLock? dblock = doc.LockDocument())
                {
                    var database = doc.Database;
                    using (Transaction transaction = database.TransactionManager.StartTransaction())
                    {
                        SendXrefsToBack(database, transaction);
                        transaction.Commit();
                    }
                    doc.Database.SaveAs(doc.Name, true, DwgVersion.Newest, doc.Database.SecurityParameters);
                    doc.Editor.Regen();
                    doc.Editor.UpdateScreen();
                }
            }
        }

        /// <summary>
        /// Sends model space block references, raster images and PDF underlays to the bottom of the
        /// draw order inside the caller's transaction.
        /// </summary>
        private void SendXrefsToBack(Database database, Transaction transaction)
        {
            // Gets the model space.
            var modelspaceId = SymbolUtilityServices.GetBlockModelSpaceId(database);
            // Model space and its draw order table are opened for write because MoveToBottom
            // changes the table.
            BlockTableRecord btr = (BlockTableRecord)transaction.GetObject(modelspaceId, OpenMode.ForWrite);

            // Gets the DrawOrderTable.
            DrawOrderTable dot = (DrawOrderTable)transaction.GetObject(btr.DrawOrderTableId, OpenMode.ForWrite);

            // List of entities to send to bottom because they are references or images
            ObjectIdCollection idsCollection = new ObjectIdCollection();

            foreach (var id in btr)
            {
                // GetObject here goes through the top transaction, which is the caller's; the
                // exact type test means derived types such as MInsertBlock are not matched, while
                // every plain block reference is, whether or not it is an external reference.
                var type = id.GetObject(OpenMode.ForRead).GetType();
                if (type == typeof(Autodesk.AutoCAD.DatabaseServices.BlockReference) ||
                    type == typeof(Autodesk.AutoCAD.DatabaseServices.RasterImage) ||
                    type == typeof(Autodesk.AutoCAD.DatabaseServices.PdfReference))
                {
                    idsCollection.Add(id);
                }
            }
            // MoveToBottom is called only when something matched, so a drawing with none of these
            // entities is left as it was.
            if (idsCollection.Count > 0)
            {
                // Sends to bottom.
                dot.MoveToBottom(idsCollection);
            }
        }

        /// <summary>
        /// Removes all observation and form markers from the drawing by purging their block
        /// definitions and layers; plan is used only in the log message.
        /// </summary>
        public void EraseItems(Plan plan, string dwgPath)
        {
            _fc1Logger.Information(FC1LoggerForWhat.ACAD, $"EraseItems for {plan.Id} {dwgPath}");

            Document? doc = OpenDwg(dwgPath);
            if (doc == null)
            {
                return;
            }

            using (DocumentLock? dblock = doc.LockDocument())
            {
                Database database = doc.Database;
                using (Transaction ? transaction = database.TransactionManager.StartTransaction())
                {
                    // Suppression des observations, on purge tous les attachés
                    _drawingCleanService.PurgeBlocks(database, transaction, "ZENVERO-Observ");
                    // Blocks are purged before layers, and the prefixes cover every observation
                    // and form block and layer that DisplayItems creates, including those named
                    // after statuses.
                    _drawingCleanService.PurgeLayers(database, transaction, "ZENVERO-Obs-");
                    _drawingCleanService.PurgeBlocks(database, transaction, "ZENVERO-Forms");
                    _drawingCleanService.PurgeLayers(database, transaction, "ZENVERO-Form-");

                    transaction.Commit(); 
                }
                doc.Editor.UpdateScreen();
            }
        }

        /// <summary>
        /// Builds the marker block name from the module: the form prefix when Type equals Forms
        /// exactly, otherwise the observation prefix, then a dash and the icon; for example Type
        /// Forms and Icon pin give ZENVERO-Forms-pin.
        /// </summary>
        private string GetNomBlock(ZENVERO.Models.Models.Module module)
        {
            string blockName = "ZENVERO-Observ";
            if (module.Type == "Forms")
            {
                blockName = "ZENVERO-Forms";
            }
            // A null icon adds nothing after the dash, which gives a name ending in a dash.
            blockName += "-" + module.Icon;
            return blockName;
        }

        /// <summary>
        /// Tells whether an attribute holds the marker number of the item: the tag must be exactly
        /// NUM and its text, after removing #, must equal the legacy id.
        /// </summary>
        private bool IsBlockOfItem(string itemLegacyId, AttributeReference attRef)
        {
            if (attRef.Tag == "NUM")
            {
                string value = attRef.TextString;
                // Replace removes every # in the text, not only the leading one; for example #42
                // becomes 42 and matches legacy id 42.
                if (value.StartsWith("#"))
                {
                    value = value.Replace("#", "");
                }

                if (value == itemLegacyId)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Lets the user drag an observation marker in the cached viewer drawing and returns its
        /// new position as fractions [x, y, 0], or null when the viewer is missing, no marker
        /// matches or the pick is cancelled.
        /// </summary>
        public List<double> ChangeItemPosition(Observation observation)
        {
            _fc1Logger.Information(FC1LoggerForWhat.ACAD, $"GetItemPosition for {observation.Id}");

            List<double> toReturn = null;

            // The working drawing is always Viewer.dwg in the plugin cache folder, the same kind
            // of copy that DwgInViewer prepares.
            string path = Path.Combine(_pluginContextService.GetCachePath(), $"Viewer.dwg");
            Document? doc = OpenDwg(path);
            if (doc == null)
            {
                return null;
            }

            using (DocumentLock? dblock = doc.LockDocument())
            {
                Database database = doc.Database;
                using (Transaction ? transaction = database.TransactionManager.StartTransaction())
                {
                    var nomBlock = GetNomBlock(observation.Module);
                    ObjectIdCollection? blockRefs = BlockUtils.ListBlockFromDefinitionName(database, transaction, nomBlock);
                    // A null collection means no block of that name was found, and the transaction
                    // is still committed with no change.
                    if (blockRefs != null)
                    {
                        foreach (ObjectId blockRefId in blockRefs)
                        {
                            BlockReference? blockRef = transaction.GetObject(blockRefId, OpenMode.ForRead) as BlockReference;
                            foreach (ObjectId attRefId in blockRef.AttributeCollection)
                            {
                                AttributeReference ? attRef = transaction.GetObject(attRefId, OpenMode.ForRead) as AttributeReference;
                                if (IsBlockOfItem(observation.LegacyId, attRef))
                                {
                                    // The break leaves only the attribute loop, so if several
                                    // references carry the same number each one is offered for a
                                    // move and the last result is returned.
                                    toReturn = MoveObservation(doc, database, transaction, blockRef, observation);
                                    break;
                                }
                            }
                        }
                    }
                    transaction.Commit();
                }
            }

            return toReturn;
        }

        /// <summary>
        /// Moves one marker by the displacement between its computed position and a point the user
        /// picks, then converts the picked point back to fractions of the reference area.
        /// </summary>
        private List<double> MoveObservation(Document doc, Database database, Transaction transaction, BlockReference block, Observation observation)
        {
            List<double> toReturn = null;

            double width = 0;
            double height = 0;
            Point3d origin = Point3d.Origin;
            GetPositionAndDimension(database, transaction, ref origin, ref width, ref height);

            // Stored positions are fractions of the reference area with the vertical axis pointing
            // down, so Y is flipped; for example PositionY 0.3 becomes 0.7 of the height up from
            // the origin.
            double clickedX = observation.PositionX.Value;
            double clickedY = 1 - observation.PositionY.Value;

            Point3d position = new Point3d(
                (origin.X + (clickedX * width)),
                (origin.Y + (clickedY * height)),
                0);

            Point3d newPosition;
            // The prompt is anchored on the computed marker position; a cancelled or failed pick
            // leaves the block untouched and returns null.
            if (EditorUtils.GetPointFromBasePoint(doc.Editor, position, out newPosition))
            {
                // Only the X and Y difference is applied, so the marker keeps its Z; for example a
                // computed (20, 35) and a pick at (30, 10) move it by (10, -25).
                Matrix3d newBlockPosition = Matrix3d.Displacement(new Vector3d(newPosition.X - position.X, newPosition.Y - position.Y, 0));
                block.UpgradeOpen();
                block.TransformBy(newBlockPosition);
                block.DowngradeOpen();

                // Continuing that example with origin (0, 0), width 100 and height 50, the pick at
                // (30, 10) gives valueX 0.3 and valueY 1 - 0.2 = 0.8.
                double valueX = (newPosition.X - origin.X) / width;
                double valueY = 1 - ((newPosition.Y - origin.Y) / height);
                // Picks outside the reference area are clamped to the range 0 to 1 on both axes,
                // so the stored fraction always stays on the plan even though the block itself
                // moves to the picked point.
                if (valueX < 0)
                {
                    valueX = 0;
                }
                if (valueX > 1)
                {
                    valueX = 1;
                }

                if (valueY < 0)
                {
                    valueY = 0;
                }
                if (valueY > 1)
                {
                    valueY = 1;
                }

                // The third value is always 0.
                toReturn = new List<double>() { valueX, valueY, 0 };
            }

            return toReturn;
        }

        /// <summary>
        /// Moves the observation's marker in the cached viewer drawing onto the layer named after
        /// its status; only the first matching reference is changed.
        /// </summary>
        public void ChangeItemLayer(Observation observation)
        {
            _fc1Logger.Information(FC1LoggerForWhat.ACAD, $"ChangeItemLayer for {observation.Id}");

            string path = Path.Combine(_pluginContextService.GetCachePath(), $"Viewer.dwg");
            Document? doc = OpenDwg(path);
            if (doc == null)
            {
                return;
            }

            using (DocumentLock? dblock = doc.LockDocument())
            {
                Database database = doc.Database;
                using (Transaction ? transaction = database.TransactionManager.StartTransaction())
                {
                    var nomBlock = GetNomBlock(observation.Module);
                    ObjectIdCollection ? blockRefs = BlockUtils.ListBlockFromDefinitionName(database, transaction, nomBlock);
                    if (blockRefs != null)
                    {
                        foreach (ObjectId blockRefId in blockRefs)
                        {
                            string status = observation.Status.LocalizedName;
                            // The layer name must already exist in the drawing, as created by
                            // DisplayItems for every observation status.
                            string layer = "ZENVERO-Obs-" + status;
                            BlockReference ? blockRef = transaction.GetObject(blockRefId, OpenMode.ForRead) as BlockReference;
                            bool foundIt = false;
                            foreach (ObjectId attRefId in blockRef.AttributeCollection)
                            {
                                AttributeReference ? attRef = transaction.GetObject(attRefId, OpenMode.ForRead) as AttributeReference;
                                if (IsBlockOfItem(observation.LegacyId, attRef))
                                {
                                    foundIt = true;
                                    break;
                                }
                            }

                            // Block and attribute are read-only until a match is found; the block
                            // is upgraded just for the layer change and the outer loop stops after
                            // it.
                            if (foundIt)
                            {
                                blockRef.UpgradeOpen();
                                blockRef.Layer = layer;
                                blockRef.DowngradeOpen();
                                break;
                            }
                        }
                    }
                    transaction.Commit();
                }
            }
        }

        /// <summary>
        /// Shows or hides each module's markers according to whether the module's id is among the
        /// project's active modules.
        /// </summary>
        public void DisplayItemsByModules(Plan plan, string dwgPath, Project project)
        {
            _fc1Logger.Information(FC1LoggerForWhat.ACAD, $"DisplayItemsByModules for {plan.Id}");

            Document? doc = OpenDwg(dwgPath);
            if (doc == null)
            {
                return;
            }

            using (DocumentLock? dblock = doc.LockDocument())
            {
                Database database = doc.Database;
                using (Transaction ? transaction = database.TransactionManager.StartTransaction())
                {
                    foreach (ZENVERO.Models.Models.Module module in project.Modules)
                    {

                        // Visibility is decided per module, so every reference of that module's
                        // block gets the same value; blocks of modules not in project.Modules are
                        // left untouched.
                        bool display = project.ModulesActifs.Contains(module.Id);
                        var blockName = GetNomBlock(module);
                        ObjectIdCollection? blockRefs = BlockUtils.ListBlockFromDefinitionName(database, transaction, blockName);
                        if (blockRefs != null)
                        {
                            foreach (ObjectId blockRefId in blockRefs)
                            {
                                // Each reference is opened for write inside the shared
                                // transaction, and all changes are committed together at the end.
                                ChangeBlockItemsDisplay(transaction, blockRefId, display);                               
                            }
                        }
                    }
                    transaction.Commit();
                }
            }
        }

        /// <summary>
        /// Sets the Visible flag on the entity behind the id.
        /// </summary>
        private void ChangeBlockItemsDisplay(Transaction transaction, ObjectId id, bool display)
        {
            Entity entity = transaction.GetObject(id, OpenMode.ForWrite) as Entity;
            entity.Visible = display;
        }

        /// <summary>
        /// Redraws all markers of the plan in the drawing: it purges the old markers, creates the
        /// status layers, inserts a block for every positioned observation and form, applies module
        /// visibility and zooms to the extents.
        /// </summary>
        public void DisplayItems(Plan plan, string dwgPath, Project project)
        {
            _fc1Logger.Information(FC1LoggerForWhat.ACAD, $"DisplayItems for {plan.Id}");

            Document? doc = OpenDwg(dwgPath);
            if (doc == null)
            {
                return;
            }

            // EraseItems opens and locks the same document on its own and commits its purge before
            // the layers here are created, so the markers are rebuilt from nothing.
            EraseItems(plan, dwgPath);

            string resourcesDwg = FileUtils.GetResourceFilePath("BlocksItems.dwg");
            // Records which form status names already have a layer, so each form layer is created
            // once however many forms share a status.
            List<string> layersDone = new List<string>();

            using (DocumentLock? dblock = doc.LockDocument())
            {
                Database database = doc.Database;
                using (Transaction ? transaction = database.TransactionManager.StartTransaction())
                {
                    // Crée les couches au préalable (+ couches forms, inutile de faire des copies, il n'est pas instancié dans les formulaires)
                    foreach (Status ? observationStatus in project.ObservationStatus)
                    {
                        // One observation layer is created for every project status, whether or
                        // not any observation uses it, which is what ChangeItemLayer relies on
                        // later.
                        string name = observationStatus.LocalizedName;
                        string color = observationStatus.Color;
                        string layerName = "ZENVERO-Obs-" + name;
                        // The status color text is read by ColorTranslator.FromHtml and turned
                        // into an AutoCAD color for the layer.
                        Color layerColor = Color.FromColor(ColorTranslator.FromHtml(color));
                        LayerUtils.CreateLayer(database, transaction, layerName, false, true, layerColor);
                    }

                    // Créé les couches des forms
                    foreach (var elem in plan.FormInstances)
                    {
                        // Form layers are made only for forms that have both coordinates, matching
                        // the forms that get a marker below.
                        if (elem.PositionX != null && elem.PositionY != null)
                        {
                            if (elem.Status == null)
                            {
                                string name = "NoStatus";
                                // Forms without a status share one layer named with NoStatus and
                                // the fixed color below.
                                if (!layersDone.Contains(name))
                                {
                                    string color = "#172134";
                                    string layerName = "ZENVERO-Form-" + name;
                                    Color layerColor = Color.FromColor(ColorTranslator.FromHtml(color));
                                    LayerUtils.CreateLayer(database, transaction, layerName, false, true, layerColor);
                                    layersDone.Add(name);
                                }
                            }
                            else
                            {
                                var status = elem.Status;
                                string name = status.LocalizedName;
                                if (!layersDone.Contains(name))
                                {
                                    string color = status.Color;
                                    string layerName = "ZENVERO-Form-" + name;
                                    Color layerColor = Color.FromColor(ColorTranslator.FromHtml(color));
                                    LayerUtils.CreateLayer(database, transaction, layerName, false, true, layerColor);
                                    layersDone.Add(name);
                                }
                            }
                        }
                    }

                    transaction.Commit();
                }
            }

            // ajoute les observations 
            using (DocumentLock? dblock = doc.LockDocument())
            {
                // Layers are committed in the first transaction before this one inserts blocks on
                // them.
                Database database = doc.Database;
                using (Transaction ? transaction = database.TransactionManager.StartTransaction())
                {
                    // Récupère les données de position et dimension
                    double width = 0;
                    double height = 0;
                    Point3d origin = Point3d.Origin;
                    // The origin and size of the first reference in model space set the frame that
                    // every fraction is mapped onto; when none is found the frame stays at the
                    // origin with zero size.
                    GetPositionAndDimension(database, transaction, ref origin, ref width, ref height);

                    foreach (Observation ? observation in plan.Observations)
                    {
                        if (observation.PositionX != null && observation.PositionY != null)
                        {
                            string status = observation.Status.LocalizedName;
                            double clickedX = observation.PositionX.Value;
                            double clickedY = 1 - observation.PositionY.Value;
                            string layer = "ZENVERO-Obs-" + status;
                            Dictionary<string, string> attributes = new Dictionary<string, string>();
                            // The number is stored with a leading #, which IsBlockOfItem removes
                            // when it looks for the marker again.
                            attributes.Add("NUM", "#" + observation.LegacyId);
                            Point3d position = new Point3d(origin.X + (clickedX * width), origin.Y + (clickedY * height), 0);
                            // Marker size follows the frame width only, so markers grow with wider
                            // plans.
                            double scale = GetScaleFromDimensions(width, height);
                            var blockName = GetNomBlock(observation.Module);
                            // If inserting the module's own block throws, for example because the
                            // resource drawing has no block of that name, the plain observation
                            // block is inserted instead.
                            try
                            {
                                BlockUtils.InsertBlock(database, transaction, null, resourcesDwg, blockName, layer, position, scale, 0, attributes, null);
                            }
                            catch (System.Exception)
                            {
                                // This fallback is not guarded, so an error here ends the
                                // transaction without committing it.
                                BlockUtils.InsertBlock(database, transaction, null, resourcesDwg, "ZENVERO-Observ", layer, position, scale, 0, attributes, null);
                            }
                        }
                    }
                    // Ajoute les forms
                    foreach (var elem in plan.FormInstances)
                    {
                        if (elem.PositionX != null && elem.PositionY != null)
                        {
                            double clickedX = elem.PositionX.Value;
                            double clickedY = 1 - elem.PositionY.Value;
                            string status;
                            if (elem.Status == null)
                            {
                                status = "NoStatus";
                            }
                            else
                            {
                                status = elem.Status.LocalizedName;
                            }
                            string layer = "ZENVERO-Form-" + status;
                            Dictionary<string, string> attributes = new Dictionary<string, string>();
                            attributes.Add("NUM", "#" + elem.LegacyId);
                            Point3d position = new Point3d(origin.X + (clickedX * width), origin.Y + (clickedY * height), 0);
                            double scale = GetScaleFromDimensions(width, height);
                            // Forms without a module use the plain form block; with a module the
                            // icon is appended the same way as in GetNomBlock.
                            string blockName = "ZENVERO-Forms";
                            if (elem.Module != null)
                            {
                                blockName += "-" + elem.Module.Icon;
                            }
                            try
                            {
                                BlockUtils.InsertBlock(database, transaction, null, resourcesDwg, blockName, layer, position, scale, 0, attributes, null);
                            }
                            catch (System.Exception)
                            {
                                BlockUtils.InsertBlock(database, transaction, null, resourcesDwg, "ZENVERO-Forms", layer, position, scale, 0, attributes, null);
                            }
                        }
                    }

                    transaction.Commit();
                }
            }

            // Visibility is applied after the inserts are committed, and then the view is zoomed
            // to show the whole drawing.
            DisplayItemsByModules(plan, dwgPath, project);
            _drawingDisplayService.ZoomAll(doc);
        }

        /// <summary>
        /// Scales markers in proportion to the frame width; for example a width of 800 gives a
        /// scale of 1.
        /// </summary>
        private double GetScaleFromDimensions(double width, double height)
        {
            return width * 0.00125;
        }

        /// <summary>
        /// Finds the first model space entity for which the reference service reports a frame, and
        /// for drawing references widens the frame to the destination aspect ratio, keeping it
        /// centered; later entities are not examined.
        /// </summary>
        private void GetPositionAndDimension(Database database, Transaction transaction, ref Point3d origin, ref double width, ref double height)
        {
            // On boucle dans ModelSpace jusqu'à trouver une référence externe
            BlockTable? acBlkTbl = transaction.GetObject(database.BlockTableId, OpenMode.ForRead) as BlockTable;
            BlockTableRecord? acBlkTblRec = transaction.GetObject(acBlkTbl[BlockTableRecord.ModelSpace], OpenMode.ForRead) as BlockTableRecord;
            // Entities are visited in model space order, so which reference sets the frame depends
            // on that order when there are several.
            foreach (ObjectId acObjId in acBlkTblRec)
            {
                DBObject acEnt = transaction.GetObject(acObjId, OpenMode.ForRead);

                // The service fills origin, width and height by reference and its true result
                // marks the entity that sets the frame.
                if (_externalReferenceService.GetPositionAndDimension(transaction, acEnt, ref origin, ref width, ref height))
                {
                    // Only block references are padded; images and PDF underlays keep the frame
                    // the service reported.
                    if (acEnt is BlockReference)
                    {
                        // Faire des maths, d'abord le ratio sur la largeur et la hauteur
                        double destWidth = Constants.dwgImageWidth;
                        double destHeight = Constants.dwgImageHeight;
                        double ratioWidth = destWidth / width;
                        double ratioHeight = destHeight / height;

                        // A larger width ratio means the frame is relatively too narrow, so it is
                        // widened; for a destination twice as wide as tall, a 100 by 100 frame
                        // becomes 200 wide and the origin moves 50 to the left.
                        if (ratioWidth > ratioHeight)
                        {
                            // La hauteur est déterminante, nouvelle largeur
                            double newWidth = (height * destWidth) / destHeight;
                            double delta = newWidth - width;
                            origin = new Point3d(origin.X - (delta / 2), origin.Y, 0);
                            width = newWidth;
                        }
                        // A larger height ratio means the frame is relatively too short, so it is
                        // made taller and the origin moves down by half the added height; equal
                        // ratios leave the frame as it is.
                        if (ratioWidth < ratioHeight)
                        {
                            // La largeur est déterminante, nouvelle hauteur
                            double newHeight = (width * destHeight) / destWidth;
                            double delta = newHeight - height;
                            origin = new Point3d(origin.X, origin.Y - (delta / 2), 0);
                            height = newHeight;
                        }
                    }
                    break;
                }
            }
        }

        /// <summary>
        /// Draws a closed polyline on the ZONING layer from contour points given as fractions of a
        /// rectangle, transforms it by the given matrix and appends it to model space in the
        /// caller's transaction, which must be committed by the caller.
        /// </summary>
        public Polyline DrawPolyline(Database database, Transaction transaction, double[][] detectedInstanceContour, Point3d upperLeft, Point3d bottomRight, Matrix3d matDcsToWcs)
        {
            _fc1Logger.Information(FC1LoggerForWhat.ACAD, $"DrawPolyline");

            BlockTableRecord? blkTblRec = (BlockTableRecord)transaction.GetObject(SymbolUtilityServices.GetBlockModelSpaceId(database), OpenMode.ForWrite);

            Polyline? pline = new Polyline();
            foreach (var contourPoint in detectedInstanceContour)
            {
                // Each fraction is mapped linearly between the two corners; for example with
                // corners (0, 100) and (200, 0), the point (0.5, 0.25) becomes (100, 75), and Y
                // falls as the fraction grows.
                double X = (contourPoint[0] * (bottomRight.X - upperLeft.X)) + upperLeft.X;
                double Y = (contourPoint[1] * (bottomRight.Y - upperLeft.Y)) + upperLeft.Y;
                pline.AddVertexAt(pline.NumberOfVertices, new Point2d(X, Y), 0, 0, 0);
            }
            pline.Closed = true;
            pline.Layer = "ZONING";

            // Vertices are built in the rectangle's coordinates and then moved into world
            // coordinates with the supplied matrix before the entity is added.
            pline.TransformBy(matDcsToWcs);
            blkTblRec.AppendEntity(pline);
            // Registering the new polyline with the transaction is what makes it part of the
            // database when the caller commits.
            transaction.AddNewlyCreatedDBObject(pline, true);
            return pline;
        }

        /// <summary>
        /// Reports whether the current document is running a command; no current document, or an
        /// empty command name, both count as none in progress.
        /// </summary>
        public bool IsCommandInProgress()
        {
            Document doc = AcAp.DocumentManager.CurrentDocument;
            if (doc == null || string.IsNullOrEmpty(doc.CommandInProgress))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Removes from the folder's zoning drawing every reference the given database holds, then
        /// for each master-layer blueprint makes a path-adjusted copy at its new location and
        /// attaches that copy.
        /// </summary>
        public void ReloadAllNewXrefsPath(Database database, Folder folder)
        {
            _fc1Logger.Information(FC1LoggerForWhat.ACAD, $"ReloadAllNewXrefsPath for {folder.Id}");

            var xrefPaths = new List<string>();
            // Only the path values of the returned dictionary are kept; they become the explicit
            // file list for the detach.
            var xrefsPath = _externalReferenceService.GeXrefsPath(database, false);
            foreach (var item in xrefsPath)
            {
                xrefPaths.Add(item.Value);
            }

            // Because a list is passed, the master layer argument does not decide what is detached
            // here, and the detach opens or reads the zoning drawing by its own path.
            DetachXRefs(folder, folder.Zoning.MasterLayer, xrefPaths);
            foreach (var _blueprint in folder.Zoning.MasterLayer.blueprints)
            {
                // Each blueprint is copied from its original file to its current file path before
                // the attach, so the drawing references the file that CopyAndChangeXrefs has just
                // written.
                CopyAndChangeXrefs(_blueprint.OriginalFileInfo.FullName, _blueprint.FileInfo.FullName);
                AttachNewXrefs(folder.Zoning.DrawingFile.FullName, _blueprint.FileInfo.FullName.Yield());
            }
        }
    }
}
