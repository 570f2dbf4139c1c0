using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using ZENVERO.Acad.Utils;

namespace ElneRio.Tests.AcadUtils;

// The rules ZoningService.AutoZoning pairs ZONING outlines with their texts and islands by: texts
// converted with ConvertAnyTextToProperMText, smallest outline first, GetPolylineUniqueText for its
// one text, IsPolylineFullyInPolyline for the islands; and TextService's IsPointInPolyline.
public class ZonePairingTests
{
    [Fact]
    public void A_point_is_inside_a_concave_outline_but_not_in_its_notch_nor_beyond_it()
    {
        var database = new Database(false, true);
        using var transaction = database.TransactionManager.StartTransaction();
        // An L-shaped room: the notch is the top right quarter.
        var room = Drawing.AddPolyline(database, transaction, "ZONING", (0, 0), (10, 0), (10, 5), (5, 5), (5, 10), (0, 10));

        Assert.True(room.IsPointInPolyline(new Point3d(2, 8, 0)));
        Assert.True(room.IsPointInPolyline(new Point3d(8, 2, 0)));
        Assert.False(room.IsPointInPolyline(new Point3d(8, 8, 0)));
        Assert.False(room.IsPointInPolyline(new Point3d(12, 2, 0)));
    }

    [Fact]
    public void Each_outline_gets_the_one_text_inside_it_and_the_islands_it_holds_smallest_first()
    {
        var database = new Database(false, true);
        using var transaction = database.TransactionManager.StartTransaction();
        var hall = Drawing.AddPolyline(database, transaction, "ZONING", (0, 0), (20, 0), (20, 20), (0, 20));
        var patio = Drawing.AddPolyline(database, transaction, "ZONING", (5, 5), (15, 5), (15, 15), (5, 15));
        var pond = Drawing.AddPolyline(database, transaction, "ZONING", (8, 8), (12, 8), (12, 12), (8, 12));
        // An outline touching the hall's edge from inside, and one crossing it.
        var cupboard = Drawing.AddPolyline(database, transaction, "ZONING", (0, 0), (3, 0), (3, 3), (0, 3));
        var porch = Drawing.AddPolyline(database, transaction, "ZONING", (18, 8), (25, 8), (25, 12), (18, 12));
        var hallText = Drawing.AddDBText(database, transaction, "ZONING", "Hall", 2, 17).ObjectId;
        var patioText = Drawing.AddMText(database, transaction, "ZONING", "Patio", 7, 7).ObjectId;
        var outsideText = Drawing.AddMText(database, transaction, "ZONING", "Garden", 30, 30).ObjectId;
        var otherLayerText = Drawing.AddDBText(database, transaction, "0", "Note", 3, 17).ObjectId;

        var texts = new[] { hallText, patioText, outsideText, otherLayerText }
            .Select(id => DrawingUtils.ConvertAnyTextToProperMText(database, transaction, id, "ZONING"))
            .Where(text => text != null).ToList();

        Assert.Equal(new[] { "Hall", "Patio", "Garden" }, texts.Select(t => t.Contents));
        Assert.All(texts, t => Assert.Equal("ZONING", t.Layer));
        // Both texts lie within the hall's outline, so it has no single text until the patio takes its own.
        Assert.Null(hall.GetPolylineUniqueText(texts));
        Assert.Null(pond.GetPolylineUniqueText(texts));
        Assert.Equal("Patio", patio.GetPolylineUniqueText(texts).Contents);
        texts.RemoveAll(t => t.Contents == "Patio");
        Assert.Equal("Hall", hall.GetPolylineUniqueText(texts).Contents);

        Assert.True(GeometryUtils.IsPolylineFullyInPolyline(patio, hall));
        Assert.True(GeometryUtils.IsPolylineFullyInPolyline(pond, patio));
        Assert.True(GeometryUtils.IsPolylineFullyInPolyline(cupboard, hall));
        Assert.False(GeometryUtils.IsPolylineFullyInPolyline(hall, patio));
        Assert.False(GeometryUtils.IsPolylineFullyInPolyline(porch, hall));
    }
}
