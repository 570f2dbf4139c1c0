/*
 * Gives tests real AutoCAD entities to work on. Each Add method creates the entity and puts it on
 * a layer that LayerUtils.CreateLayer returns for the name. It then passes the entity to Append,
 * which adds it to model space and registers it with the caller's transaction. Nothing here
 * commits, so the caller's transaction decides whether the entities are kept.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using ZENVERO.Acad.Utils;

namespace ElneRio.Tests.AcadUtils;

/// <summary>
/// Builds what a user's drawing holds on a stand-in database: layers, closed polylines and texts in
/// model space, each added inside the caller's transaction.
/// </summary>
internal static class Drawing
{
    public static Polyline AddPolyline(Database database, Transaction transaction, string layer, params (double X, double Y)[] points)
    {
        var polyline = new Polyline();
        // Vertices go in at consecutive indices with zero bulge and zero widths, so every segment
        // is straight. Setting Closed joins the last point back to the first.
        for (int i = 0; i < points.Length; i++)
            polyline.AddVertexAt(i, new Point2d(points[i].X, points[i].Y), 0, 0, 0);
        polyline.Closed = true;
        polyline.LayerId = LayerUtils.CreateLayer(database, transaction, layer);
        Append(database, transaction, polyline);
        return polyline;
    }

    public static MText AddMText(Database database, Transaction transaction, string layer, string contents, double x, double y)
    {
        var text = new MText { Contents = contents, Location = new Point3d(x, y, 0) };
        text.LayerId = LayerUtils.CreateLayer(database, transaction, layer);
        Append(database, transaction, text);
        return text;
    }

    public static DBText AddDBText(Database database, Transaction transaction, string layer, string contents, double x, double y)
    {
        var text = new DBText { TextString = contents, Position = new Point3d(x, y, 0), Height = 1 };
        text.LayerId = LayerUtils.CreateLayer(database, transaction, layer);
        Append(database, transaction, text);
        return text;
    }

    public static void Append(Database database, Transaction transaction, Entity entity)
    {
        // Model space is opened for write because AppendEntity changes it. AddNewlyCreatedDBObject
        // then makes the transaction own the new entity, as every new object added inside a
        // transaction must be.
        var modelSpace = (BlockTableRecord)transaction.GetObject(SymbolUtilityServices.GetBlockModelSpaceId(database), OpenMode.ForWrite);
        modelSpace.AppendEntity(entity);
        transaction.AddNewlyCreatedDBObject(entity, true);
    }
}
