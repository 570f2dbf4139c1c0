using Autodesk.AutoCAD.DatabaseServices;
using ZENVERO.Acad.BusinessLogic.Services.Interfaces;
using Drawing = ElneRio.Tests.AcadUtils.Drawing;

namespace ElneRio.Tests.AcadServices;

// FPMERGE as PolylineCommand calls IPolylineService on the picked polylines: each flattened, then
// merged in the command's transaction.
[Collection(AcadDocuments.Name)]
public class PolylineMergeTests : AcadDocumentTest
{
    [Fact]
    public void FPMERGE_replaces_the_picked_overlapping_polylines_with_their_union()
    {
        var picked = new List<ObjectId>();
        Document = AcadDocuments.New((database, transaction) =>
        {
            picked.Add(Drawing.AddPolyline(database, transaction, "ZONING", (0, 0), (10, 0), (10, 10), (0, 10)).ObjectId);
            picked.Add(Drawing.AddPolyline(database, transaction, "ZONING", (5, 5), (15, 5), (15, 15), (5, 15)).ObjectId);
        });
        var polylines = Service<IPolylineService>();

        using (var transaction = Document.Database.TransactionManager.StartTransaction())
        {
            // Each polyline is opened for write and flattened in the same transaction that merges
            // it, so the merge sees the flattened geometry.
            var list = picked.Select(id => polylines.Flatten((Polyline)transaction.GetObject(id, OpenMode.ForWrite))).ToList();
            polylines.Merge(Document.Database, transaction, list);
            transaction.Commit();
        }

        using (var transaction = Document.Database.TransactionManager.StartTransaction())
        {
            var modelSpace = (BlockTableRecord)transaction.GetObject(SymbolUtilityServices.GetBlockModelSpaceId(Document.Database), OpenMode.ForRead);
            // Assert.Single: the two picked polylines are gone from model space and only their
            // union remains.
            var merged = Assert.Single(modelSpace.Cast<ObjectId>().Select(id => transaction.GetObject(id, OpenMode.ForRead)).OfType<Polyline>());
            // Two 10×10 squares overlapping in a 5×5 corner: 100 + 100 − 25 = 175.
            Assert.Equal(175, merged.Area, 6);
            Assert.Equal("ZONING", merged.Layer);
        }
        // The ids stay valid after the commit, so erasure is checked on them directly.
        Assert.All(picked, id => Assert.True(id.IsErased));
    }
}
