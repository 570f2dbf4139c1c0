/*
 * Builds test drawings on the ZONING-style layers and reads them back. Each helper opens and
 * commits its own transaction, so callers never hold one. New creates a document and adds the
 * layers; Add appends entities made by Polyline, Square and Text to model space; All and Get read
 * entities back after the writes.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using ZENVERO.Acad.Utils;

namespace ElneRio.Tests.Tools;

/// <summary>
/// Stand-in drawings as a user's would hold them: layers, polylines and texts in model space.
/// </summary>
internal static class ToolDrawing
{
    /// <summary>A new drawing, made the active document, with the given layers.</summary>
    public static Document New(params string[] layers)
    {
        var document = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.Add("");
        Layers(document.Database, layers);
        return document;
    }

    public static Database Layers(Database db, params string[] layers)
    {
        using var tr = db.TransactionManager.StartTransaction();
        // Every requested name is created in one transaction.
        foreach (var layer in layers) LayerUtils.CreateLayer(db, tr, layer);
        tr.Commit();
        // Returns the database so creation and layer setup can be chained, as the xref test does.
        return db;
    }

    /// <summary>Appends the entities to model space and returns their ids.</summary>
    public static ObjectId[] Add(Database db, params Entity[] entities)
    {
        using var tr = db.TransactionManager.StartTransaction();
        var ms = (BlockTableRecord)tr.GetObject(SymbolUtilityServices.GetBlockModelSpaceId(db), OpenMode.ForWrite);
        // ToArray runs the lazy Select before Commit, so every entity is appended and registered
        // inside the transaction. The ids come back in argument order.
        var ids = entities.Select(e => { var id = ms.AppendEntity(e); tr.AddNewlyCreatedDBObject(e, true); return id; }).ToArray();
        tr.Commit();
        return ids;
    }

    public static Polyline Polyline(string layer, bool closed, params double[] xy)
    {
        var pl = new Polyline { Layer = layer, Closed = closed };
        // Reads x,y pairs, so a trailing odd value is ignored; bulge and widths are zero, giving
        // straight segments.
        for (int i = 0; i < xy.Length / 2; i++) pl.AddVertexAt(i, new Point2d(xy[2 * i], xy[2 * i + 1]), 0, 0, 0);
        return pl;
    }

    /// <summary>
    /// The corners run counter-clockwise from (x,y).
    /// </summary>
    public static Polyline Square(string layer, double x, double y, double side) => Polyline(layer, true, x, y, x + side, y, x + side, y + side, x, y + side);

    public static MText Text(string layer, string contents, double x, double y, double height = 2.5) =>
        new MText { Layer = layer, Contents = contents, Location = new Point3d(x, y, 0), TextHeight = height, Attachment = AttachmentPoint.MiddleCenter };

    /// <summary>The entities of a kind that model space holds.</summary>
    public static List<T> All<T>(Database db) where T : Entity
    {
        using var tr = db.TransactionManager.StartTransaction();
        var ms = (BlockTableRecord)tr.GetObject(SymbolUtilityServices.GetBlockModelSpaceId(db), OpenMode.ForRead);
        // ToList materialises the objects before the transaction ends.
        var list = ms.Cast<ObjectId>().Select(id => tr.GetObject(id, OpenMode.ForRead)).OfType<T>().ToList();
        tr.Commit();
        return list;
    }

    public static T Get<T>(ObjectId id) where T : DBObject
    {
        using var tr = id.Database.TransactionManager.StartTransaction();
        // The third argument opens erased objects too, so tests can read an entity the code under
        // test erased.
        var o = (T)tr.GetObject(id, OpenMode.ForRead, true);
        tr.Commit();
        return o;
    }

    public static Point3d P(double x, double y) => new(x, y, 0);
}
