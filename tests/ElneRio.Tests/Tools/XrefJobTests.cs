/*
 * Tests the external reference service, and the drawing service's xref copy, on a new drawing with
 * a ZONING layer. Each test gets its own temporary folder, where AttachPlan saves small plan
 * drawings and attaches them as xrefs, or where PDF and image files are written. The test then
 * calls one service method and reads back the positions, file names or draw order it left in the
 * database.
 */
using System.Text;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using ElneRio.Tests.AcadServices;
using ZENVERO.Acad.BusinessLogic.Services.Interfaces;
using ZENVERO.Models.Models;
using static ElneRio.Tests.Tools.ToolDrawing;

namespace ElneRio.Tests.Tools;

/// <summary>
/// FEOPENXREFS, FEEASYATTACH, FEALIGN, FEZOOMXREF and FEBACKXREFS: the services called as
/// ExternalReferenceCommands calls them, on a drawing with a plan attached as an xref.
/// </summary>
[Collection(AcadDocuments.Name)]
public class XrefJobTests : AcadDocumentTest, IDisposable
{
    /// <summary>
    /// xUnit makes a new instance for each test, so each test gets its own folder, and the explicit
    /// Dispose deletes it.
    /// </summary>
    private readonly string _folder = Directory.CreateTempSubdirectory().FullName;

    public XrefJobTests() => Document = New("ZONING");

    void IDisposable.Dispose()
    {
        // The base Dispose runs before the folder and its files are deleted.
        Dispose();
        Directory.Delete(_folder, true);
    }

    private IExternalReferenceService Service => Service<IExternalReferenceService>();

    /// <summary>The header of a 200 × 100 PNG image.</summary>
    private static readonly byte[] Png = { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A, 0, 0, 0, 13, 0x49, 0x48, 0x44, 0x52, 0, 0, 0, 200, 0, 0, 0, 100 };

    private Database Db => Document.Database;

    /// <summary>A plan drawing holding a 10 × 10 square, saved in the folder and attached at the position.</summary>
    private ObjectId AttachPlan(string name, Point3d position, bool saved = true)
    {
        var path = Path.Combine(_folder, name + ".dwg");
        // With saved false, no file exists at the path, so the xref is attached but does not
        // resolve; TheResolvedXrefsAreOpened relies on this.
        if (saved)
        {
            var plan = new Database(true, true);
            Add(plan, Square("0", 0, 0, 10));
            plan.SaveAs(path, DwgVersion.Current);
        }
        ObjectId blockId;
        using (var tr = Db.TransactionManager.StartTransaction())
        {
            blockId = Db.AttachXref(path, name);
            tr.Commit();
        }
        // Add returns the ids of the entities it appended; here that is the single block
        // reference.
        return Add(Db, new BlockReference(position, blockId))[0];
    }

    [Fact]
    public void TheResolvedXrefsAreOpened()
    {
        AttachPlan("plan", P(0, 0));
        AttachPlan("gone", P(0, 0), saved: false);
        var drawingService = Service<IDrawingService>();

        var graph = Db.GetHostDwgXrefGraph(true);
        var opened = new List<Document>();
        // Node 0 of the xref graph is the host drawing itself, so the loop starts at 1.
        for (int i = 1; i < graph.NumNodes; i++)
            if (graph.GetXrefNode(i).XrefStatus == XrefStatus.Resolved)
                opened.Add(drawingService.OpenDwg(graph.GetXrefNode(i).Database.Filename, false));

        // Only "plan" resolves; "gone" has no file and is skipped.
        Assert.Equal(Path.Combine(_folder, "plan.dwg"), Assert.Single(opened).Name);
        Assert.Contains(opened[0], Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.Cast<Document>());
        opened[0].CloseAndDiscard();
    }

    [Fact]
    public void PdfPagesAndImagesAreAttachedTenARow()
    {
        Add(Db, Polyline("ZONING", true, 0, 0, 100, 0, 100, 50, 0, 50));
        var pdf = Path.Combine(_folder, "Floor plans.pdf");
        // Writes twelve page objects and a page count of 12. Latin1 writes each character as one
        // byte.
        File.WriteAllText(pdf, "%PDF-1.4\n" + string.Concat(Enumerable.Repeat("<< /Type /Page >>\n", 12)) + "<< /Type /Pages /Count 12 >>\n", Encoding.Latin1);
        var png = Path.Combine(_folder, "photo.png");
        File.WriteAllBytes(png, Png);

        Service.EasyAttach(Db, new[] { pdf, png });

        var pages = All<PdfReference>(Db);
        Assert.Equal(12, pages.Count);
        // Rows start at the top of the 100 × 50 outline, Y = 50, and pages step right by one page
        // width: X = 0, w, 2w … 9w.
        Assert.All(pages.Take(10), p => Assert.Equal(50, p.Position.Y));
        Assert.Equal(Enumerable.Range(0, 10).Select(i => i * pages[0].Width), pages.Take(10).Select(p => p.Position.X));
        Assert.All(pages, p => Assert.Equal(10, p.Height));
        // The eleventh page starts a second row 10 higher, the page height, at (0, 60).
        Assert.Equal(P(0, 60), pages[10].Position);
        var image = Assert.Single(All<RasterImage>(Db));
        // The image follows the twelfth page in the same row, one page width to its right.
        Assert.Equal(pages[11].Position + new Vector3d(pages[11].Width, 0, 0), image.Position);
        Assert.Equal(png, Get<RasterImageDef>(image.ImageDefId).SourceFileName);
    }

    // A master plan's blueprint as the zoning copies it (IDrawingService.CopyAndChangeXrefs): each image
    // goes along under a new name beside the copy, past one whose file is gone.
    [Fact]
    public void A_blueprint_copied_into_a_zoning_takes_its_images_along_past_one_that_is_missing()
    {
        var (gone, photo) = (Path.Combine(_folder, "gone.png"), Path.Combine(_folder, "photo.png"));
        File.WriteAllBytes(gone, Png);
        File.WriteAllBytes(photo, Png);
        Service.EasyAttach(Db, new[] { gone, photo });
        // Once its file is deleted, gone.png's image definition points at a missing file.
        File.Delete(gone);
        var blueprint = Path.Combine(_folder, "blueprint.dwg");
        Db.SaveAs(blueprint, DwgVersion.Current);
        var copy = Path.Combine(Directory.CreateDirectory(Path.Combine(_folder, "zoning")).FullName, "blueprint.dwg");

        Service<IDrawingService>().CopyAndChangeXrefs(blueprint, copy);

        using var copied = new Database(false, true);
        copied.ReadDwgFile(copy, FileShare.Read, false, "");
        var sources = All<RasterImage>(copied).Select(i => Get<RasterImageDef>(i.ImageDefId).SourceFileName).ToList();
        // The missing image keeps its old path, the copied one gets a new name, and the copy is
        // found in the zoning folder.
        Assert.Equal(gone, sources[0]);
        Assert.StartsWith("photo - ", sources[1]);
        Assert.True(File.Exists(Path.Combine(_folder, "zoning", sources[1])));
    }

    [Fact]
    public void XrefsAreMovedTurnedAndScaledByTwoPointPairs()
    {
        var plan = AttachPlan("plan", P(0, 0));
        var page = Add(Db, new PdfReference { Position = P(10, 0) }, new BlockReference(P(20, 0), SymbolUtilityServices.GetBlockModelSpaceId(Db)));
        // The first pair, 10 units along X, maps to the second, 20 units along Y. That is a scale
        // of 2 and a turn of π/2, with (0, 0) going to (5, 5).
        var pairs = (P(0, 0), P(10, 0), P(5, 5), P(5, 25));

        // With an empty id list, the plain block reference at (20, 0) stays where it is.
        Service.Align(Db, new List<ObjectId>(), pairs.Item1, pairs.Item2, pairs.Item3, pairs.Item4);

        var xref = Get<BlockReference>(plan);
        Assert.Equal((P(5, 5), Math.PI / 2, 2.0), (xref.Position, xref.Rotation, xref.ScaleFactors.X));
        var pdf = Get<PdfReference>(page[0]);
        // The PDF at (10, 0): (5, 5) + 2 × (0, 10) = (5, 25).
        Assert.True(pdf.Position.IsEqualTo(P(5, 25)), pdf.Position.ToString());
        Assert.Equal((Math.PI / 2, 2.0), (pdf.Rotation, pdf.ScaleFactors.X));
        Assert.Equal(P(20, 0), Get<BlockReference>(page[1]).Position);

        Service.Align(Db, new List<ObjectId> { page[1] }, pairs.Item1, pairs.Item2, pairs.Item3, pairs.Item4);
        // Listed explicitly, the block reference moves too: (5, 5) + 2 × (0, 20) = (5, 45).
        Assert.True(Get<BlockReference>(page[1]).Position.IsEqualTo(P(5, 45)));
    }

    [Fact]
    public void TheViewIsZoomedOnTheXref()
    {
        // A far-off square keeps the zoom extents away from the plan, so the view can only come
        // from the xref.
        Add(Db, Square("ZONING", -500, -500, 20));
        AttachPlan("plan", P(100, 100));

        Service.ZoomXref(Document, Db);

        var view = Document.Editor.GetCurrentView();
        // The plan's 10 × 10 square, inserted at (100, 100), gives a centre of (105, 105) and a 10
        // × 10 view.
        Assert.Equal((new Point2d(105, 105), 10.0, 10.0), (view.CenterPoint, view.Width, view.Height));
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void XrefsAndPdfsGoBelowTheZoneOutlineHatches(bool withSector)
    {
        // hatches[0] and hatches[1] are zone outline hatches and hatches[2] is the sector hatch;
        // the square at index 3 must stay above the references.
        var hatches = Add(Db, new Hatch { Layer = "ZONING" }, new Hatch { Layer = "ZONING" }, new Hatch { Layer = "ZONING" }, Square("ZONING", 0, 0, 10));
        var references = new[] { AttachPlan("plan", P(0, 0)), Add(Db, new PdfReference())[0] };
        var zoning = new Zoning
        {
            Sector = withSector ? new Sector { HatchId = hatches[2].Handle.Value } : null,
            Zones = { new Zone { OutlineHatchId = hatches[0].Handle.Value }, new Zone { OutlineHatchId = hatches[1].Handle.Value } },
        };

        Service.BackXrefs(Db, zoning);

        var ms = Get<BlockTableRecord>(SymbolUtilityServices.GetBlockModelSpaceId(Db));
        // GetFullDrawOrder lists the entities from bottom to top, so a lower index is drawn below.
        var order = Get<DrawOrderTable>(ms.DrawOrderTableId).GetFullDrawOrder(0).Cast<ObjectId>().ToList();
        // Without a sector, nothing is asserted about the third hatch.
        var below = withSector ? hatches.Take(3) : hatches.Take(2);
        Assert.All(below, h => Assert.All(references, r => Assert.True(order.IndexOf(h) < order.IndexOf(r))));
        Assert.All(references, r => Assert.True(order.IndexOf(r) < order.IndexOf(hatches[3])));
    }
}
