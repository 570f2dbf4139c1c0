/*
 * Makes a temporary folder holding "Level 1.dwg", copied from the Zoning.dwt resource. It fills
 * model space on layer ZONING through a database with no document, saves the file, and by default
 * opens it as a document. The handles of the created entities are kept as longs, and Id and Read
 * turn them back into objects in the open drawing. The file must be written before Open, Database
 * needs Document set, and Dispose discards the document before deleting the folder.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using ZENVERO.BusinessLogic.Utils.Helpers;
using ZENVERO.Models.Models;
using AcadApp = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace ElneRio.Tests.ZoningJobs;

/// <summary>
/// A user's zoning drawing in millimetres, made from the plug-in's Zoning.dwt as AddZoningFile makes it:
/// on layer ZONING, an office (MText) with a storeroom island, and a corridor labelled with a DBText.
/// </summary>
internal sealed class ZoningDrawing : IDisposable
{
    /// <summary>
    /// Each instance gets its own folder, so drawings from different tests never share a file.
    /// </summary>
    public string Dir { get; } = Directory.CreateTempSubdirectory("zoning").FullName;
    public string Path => System.IO.Path.Combine(Dir, "Level 1.dwg");
    public ZENVERO.Models.Models.Zoning Zoning { get; }
    public Document Document { get; private set; }
    public Database Database => Document.Database;
    /// <summary>
    /// Handle values of the office outline, its island, the corridor outline and the office's
    /// MText.
    /// </summary>
    public long Office, Island, Corridor, OfficeText;

    public ZoningDrawing(bool open = true)
    {
        File.Copy(FileUtils.GetResourceFilePath("Zoning.dwt"), Path);
        // A side database with no document, so the file can be edited before it is opened.
        using (var db = new Database(false, true))
        {
            db.ReadDwgFile(Path, FileShare.ReadWrite, false, "");
            using (var tr = db.TransactionManager.StartTransaction())
            {
                var ms = (BlockTableRecord)tr.GetObject(SymbolUtilityServices.GetBlockModelSpaceId(db), OpenMode.ForWrite);
                // Puts each entity on ZONING and returns its handle for the fields above.
                long Add(Entity e) { e.Layer = "ZONING"; ms.AppendEntity(e); tr.AddNewlyCreatedDBObject(e, true); return e.Handle.Value; }
                Office = Add(Rect(0, 0, 5000, 4000));
                // The 1000-unit square at (3000,2500) lies wholly inside the 5000×4000 office,
                // making it an island.
                Island = Add(Rect(3000, 2500, 1000, 1000));
                // The corridor shares the office's edge at x=5000 and spans to 8000.
                Corridor = Add(Rect(5000, 0, 3000, 4000));
                OfficeText = Add(new MText { Contents = "Office  1", Location = new Point3d(1500, 1500, 0), TextHeight = 250, Attachment = AttachmentPoint.MiddleCenter });
                // The corridor's DBText sits at (6000,2000) inside it; its handle is not kept.
                Add(new DBText { TextString = "Corridor", Position = new Point3d(6000, 2000, 0), Height = 250 });
                tr.Commit();
            }
            // Overwrites the copied template with the filled drawing.
            db.SaveAs(Path, DwgVersion.Current);
        }
        Zoning = new ZENVERO.Models.Models.Zoning { Id = Guid.NewGuid().ToString(), IdList = Guid.NewGuid(), MasterLayer = new MasterLayer(), DrawingFile = new FileInfo(Path) };
        // With open false, Document stays null until Open is called, so Database and Id can't be
        // used before then.
        if (open) Open();
    }

    /// <summary>
    /// The second argument false opens the drawing for writing.
    /// </summary>
    public void Open() => Document = AcadApp.DocumentManager.Open(Path, false);

    public static Polyline Rect(double x, double y, double w, double h)
    {
        var pl = new Polyline { Closed = true };
        pl.AddVertexAt(0, new Point2d(x, y), 0, 0, 0);
        pl.AddVertexAt(1, new Point2d(x + w, y), 0, 0, 0);
        pl.AddVertexAt(2, new Point2d(x + w, y + h), 0, 0, 0);
        pl.AddVertexAt(3, new Point2d(x, y + h), 0, 0, 0);
        return pl;
    }

    /// <summary>
    /// The false argument looks up an existing object without creating one for an unknown handle.
    /// </summary>
    public ObjectId Id(long handle) => Database.GetObjectId(false, new Handle(handle), 0);

    /// <summary>
    /// Works inside the caller's transaction, so several reads can share it.
    /// </summary>
    public T Read<T>(Transaction tr, long handle) where T : DBObject => (T)tr.GetObject(Id(handle), OpenMode.ForRead);

    /// <summary>Names of the drawing's layers.</summary>
    public List<string> Layers()
    {
        using var tr = Database.TransactionManager.StartTransaction();
        var table = (LayerTable)tr.GetObject(Database.LayerTableId, OpenMode.ForRead);
        return table.Cast<ObjectId>().Select(id => ((LayerTableRecord)tr.GetObject(id, OpenMode.ForRead)).Name).ToList();
    }

    public List<string> Layouts()
    {
        using var tr = Database.TransactionManager.StartTransaction();
        return ((DBDictionary)tr.GetObject(Database.LayoutDictionaryId, OpenMode.ForRead)).Cast<DBDictionaryEntry>().Select(e => e.Key).ToList();
    }

    public int Entities()
    {
        using var tr = Database.TransactionManager.StartTransaction();
        return ((BlockTableRecord)tr.GetObject(SymbolUtilityServices.GetBlockModelSpaceId(Database), OpenMode.ForRead)).Cast<ObjectId>().Count();
    }

    public void Dispose()
    {
        // Discards unsaved changes and skips a document already closed, then deletes the folder
        // with the drawing.
        if (Document != null && !Document.IsDisposed) Document.CloseAndDiscard();
        Directory.Delete(Dir, true);
    }
}
