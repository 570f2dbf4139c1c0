/*
 * Drives the text service on new drawings the way the text commands call it, then reads model
 * space back to check contents, positions, heights and layers. Each test makes a document with
 * ToolDrawing.New and stores it in the base class's Document property. It builds entities with
 * Add, Text and Square, and reads them back with All and Get, each of which runs its own committed
 * transaction. Where the code under test prompts, the answers are queued on the editor's Input
 * beforehand.
 */
using System.Reflection;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using ElneRio.Commands.Tools;
using ElneRio.Tests.AcadServices;
using ZENVERO.Acad.BusinessLogic.Services.Interfaces;
using ZENVERO.Acad.Utils;
using ZENVERO.Models.Models;
using static ElneRio.Tests.Tools.ToolDrawing;

namespace ElneRio.Tests.Tools;

/// <summary>
/// FTCOPY, FTMERGE, FTAUTOMERGE, FTXALIGN, FTYALIGN, FTCENTER, FTAUTOSIZE, FTAUTOMATICTEXTS,
/// FTGETTEXTS and FTEXTRACTTEXT: the text service called as TextCommands calls it.
/// </summary>
[Collection(AcadDocuments.Name)]
public class TextJobTests : AcadDocumentTest
{
    /// <summary>
    /// An expression-bodied property, so the base class's Service&lt;T&gt; is called again on each
    /// use.
    /// </summary>
    private ITextService Service => Service<ITextService>();

    /// <summary>
    /// Only MText entities are read, so a DBText is never listed; sorting keeps assertions
    /// independent of model space order.
    /// </summary>
    private static string[] Contents(Database db) => All<MText>(db).Select(t => t.Contents).Order().ToArray();

    [Fact]
    public void CopiesTakeTheNextLabels()
    {
        var db = (Document = New("ZONING")).Database;
        // Only the first text's id is kept; its height 1.5 differs from the default 2.5 so the
        // copies can be told to inherit it.
        var id = Add(db, Text("ZONING", "Office 1", 0, 0, 1.5), Text("ZONING", "Office 2", 10, 0))[0];

        MText source;
        AutoIncrementText counter;
        using (var tr = db.TransactionManager.StartTransaction())
        {
            source = (MText)tr.GetObject(id, OpenMode.ForRead);
            // The counter sees the drawing, so it continues past the existing "Office 2" rather
            // than from the picked "Office 1".
            counter = new AutoIncrementText(db, tr, source.Text);
        }
        Service.CreateMtext(db, source, P(20, 0), counter.GetNextText());
        Service.CreateMtext(db, source, P(30, 0), counter.GetNextText());

        // Skips the two original texts, which relies on model space listing entities in the order
        // they were appended.
        var copies = All<MText>(db).Skip(2).ToList();
        // Worked case: "Office 1" is picked and "Office 2" already exists, so the two copies
        // become "Office 3" and "Office 4".
        Assert.Equal(new[] { "Office 3", "Office 4" }, copies.Select(t => t.Contents));
        Assert.Equal(new[] { P(20, 0), P(30, 0) }, copies.Select(t => t.Location));
        Assert.All(copies, t => Assert.Equal(1.5, t.TextHeight));
    }

    [Fact]
    public void PickedTextsAreMergedTopDownAtTheirMiddle()
    {
        var db = (Document = New("ZONING")).Database;
        // One MText and one DBText, so the merge is checked across both kinds; "Office" lies above
        // "12".
        var ids = Add(db, Text("ZONING", "Office", 0, 10), new DBText { Layer = "ZONING", TextString = "12", Position = P(4, 0) }).ToList();

        Service.Merge(db, ids);

        var merged = Assert.Single(All<MText>(db));
        Assert.Empty(All<DBText>(db));
        Assert.Equal("Office 12", merged.Contents);
        // The midpoint of (0,10) and (4,0) is (2,5).
        Assert.Equal(P(2, 5), merged.Location);
        Assert.Equal("ZONING", merged.Layer);
    }

    [Fact]
    public void TextsInOneZoneAreMergedIntoOne()
    {
        var db = (Document = New("ZONING")).Database;
        // The first 20-unit square holds two texts, and the second holds only "Hall", which stays
        // as it is.
        Add(db, Square("ZONING", 0, 0, 20), Text("ZONING", "Office", 5, 15), Text("ZONING", "12", 5, 5), Square("ZONING", 30, 0, 20), Text("ZONING", "Hall", 40, 10));

        Service.AutoMerge(db);

        Assert.Equal(new[] { "Hall", "Office 12" }, Contents(db));
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void TextsAreAlignedOnTheUcsAxis(bool isX)
    {
        var document = Document = New("ZONING");
        // A 30° rotation about (3,1), so UCS and world coordinates differ in both origin and
        // direction.
        var ucs = Matrix3d.Rotation(Math.PI / 6, Vector3d.ZAxis, P(3, 1));
        document.Editor.CurrentUserCoordinateSystem = ucs;
        var inUcs = new[] { P(1, 2), P(4, 6), P(-3, 9) };
        // The points are given in UCS coordinates and moved into world coordinates before the
        // texts are added.
        var ids = Add(document.Database, inUcs.Select(p => (Entity)Text("ZONING", "A", p.TransformBy(ucs).X, p.TransformBy(ucs).Y)).ToArray()).ToList();

        // Passing the inverse UCS lets the service take coordinates in the UCS.
        Service.Align(document.Database, ids, document.Editor.CurrentUserCoordinateSystem.Inverse(), isX);

        // The first point sets the line. With X, (4,6) becomes (1,6); with Y, it becomes (4,2).
        var expected = inUcs.Select(p => isX ? new Point3d(1, p.Y, 0) : new Point3d(p.X, 2, 0));
        var actual = ids.Select(id => Get<MText>(id).Location.TransformBy(ucs.Inverse()));
        // A tolerance comparison, because the rotation leaves floating-point residue.
        Assert.All(expected.Zip(actual), e => Assert.True(e.First.IsEqualTo(e.Second), $"{e.Second} is not {e.First}"));
    }

    [Fact]
    public void EscAtFTYALIGNLeavesTheTextsWhereTheyAre()
    {
        var document = Document = New("ZONING");
        var ids = Add(document.Database, Text("ZONING", "A", 1, 2), Text("ZONING", "B", 4, 6));
        // Cancel answers the first prompt of FTYALIGN as Esc.
        document.Editor.Input.Enqueue(PromptStatus.Cancel);

        // YAlign is a non-public instance method taking the Document, so it is reached through
        // reflection.
        var yAlign = typeof(TextCommands).GetMethod("YAlign", BindingFlags.NonPublic | BindingFlags.Instance)!;
        // Esc still returns true, and the texts must not move.
        Assert.True((bool)yAlign.Invoke(new TextCommands(), [document])!);

        Assert.Equal(new[] { P(1, 2), P(4, 6) }, ids.Select(id => Get<MText>(id).Location));
    }

    [Fact]
    public void SelectedTextsAreCentredInTheirPolyline()
    {
        var document = Document = New("ZONING");
        var ids = Add(document.Database, Square("ZONING", 0, 0, 10), Text("ZONING", "Office", 2, 2), Square("ZONING", 20, 0, 10), Text("ZONING", "Hall", 22, 2));
        // Only "Office" is in the pickfirst set, so "Hall" is the control.
        document.Editor.SetImpliedSelection(new[] { ids[1] });

        Service.AutoCenter(document.Database, EditorUtils.GetSelectedIds(document.Editor));

        // The centre of the 10-unit square at the origin is (5,5).
        Assert.Equal(P(5, 5), Get<MText>(ids[1]).Location);
        Assert.Equal(AttachmentPoint.MiddleCenter, Get<MText>(ids[1]).Attachment);
        Assert.Equal(P(22, 2), Get<MText>(ids[3]).Location);
    }

    [Fact]
    public void ZoneTextsAreSizedAlikeToFitInsideTheirZones()
    {
        var db = (Document = New("ZONING")).Database;
        // The square on layer "0" is the sector. The zones are a 60×100 rectangle and a 10×20 one
        // at x 60..70, and both texts start at height 5.
        var ids = Add(db, Square("0", 0, 0, 100), Polyline("ZONING", true, 0, 0, 60, 0, 60, 100, 0, 100), Text("ZONING", "Office 1", 30, 50, 5),
            Polyline("ZONING", true, 60, 40, 70, 40, 70, 60, 60, 60), Text("ZONING", "Storage 12", 65, 50, 5));
        var zoning = new Zoning
        {
            Sector = new Sector { PolylineId = ids[0].Handle.Value },
            Zones = { Zone(ids[1], ids[2]), Zone(ids[3], ids[4]) },
        };

        Service.AutoSize(zoning, db, 1);

        var heights = new[] { ids[2], ids[4] }.Select(id => Get<MText>(id).TextHeight).ToList();
        Assert.Equal(heights[0], heights[1]);
        // Both heights end up well below the starting 5.
        Assert.InRange(heights[0], 0.6, 1.79);
        var storage = Get<MText>(ids[4]).GeometricExtents;
        // The longer label's extents must lie within the narrow zone's x range of 60..70.
        Assert.InRange(storage.MinPoint.X, 60, 70);
        Assert.InRange(storage.MaxPoint.X, 60, 70);
    }

    /// <summary>
    /// An empty island list, so each zone is just its outline.
    /// </summary>
    private static Zone Zone(ObjectId polyline, ObjectId text) => new() { PolylineId = polyline.Handle.Value, TextId = text.Handle.Value, IslandsId = new List<long>() };

    [Fact]
    public void UnlabelledPolylinesGetTheNextLabels()
    {
        var db = (Document = New("ZONING")).Database;
        // A labelled square, an unlabelled square and an open polyline. Only the closed,
        // unlabelled square should get a label.
        Add(db, Square("ZONING", 0, 0, 10), Text("ZONING", "Zone 1", 5, 5), Square("ZONING", 20, 0, 10), Polyline("ZONING", false, 40, 0, 50, 0, 50, 10));

        Service.AutomaticTexts(new Zoning(), db, "Zone 1");

        var label = All<MText>(db).Last();
        Assert.Equal(new[] { "Zone 1", "Zone 2" }, Contents(db));
        // The centre of the square spanning 20..30 by 0..10.
        Assert.Equal(P(25, 5), label.Location);
        Assert.Equal("ZONING", label.Layer);
    }

    [Fact]
    public void TextsAreCopiedFromAnXref()
    {
        var xref = Layers(new Database(true, true), "ROOMS", "NOTES");
        // "Note" is on another layer and "Title" has height 5, so both differ from the picked
        // "Office".
        Add(xref, Text("ROOMS", "Office", 10, 10), Text("ROOMS", "Hall", 30, 10), Text("NOTES", "Note", 50, 10), Text("ROOMS", "Title", 70, 10, 5));
        // A unique temp file name, so runs don't collide; it is deleted at the end.
        var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".dwg");
        xref.SaveAs(path, DwgVersion.Current);
        var document = Document = New("ZONING");
        var db = document.Database;
        ObjectId blockId;
        using (var tr = db.TransactionManager.StartTransaction())
        {
            blockId = db.AttachXref(path, "plan");
            tr.Commit();
        }
        // The reference is inserted at (100,0), which offsets every xref point by 100 in X.
        var referenceId = Add(db, new BlockReference(P(100, 0), blockId))[0];
        var reference = Get<BlockReference>(referenceId);
        // Finds "Office" inside the xref's block definition so it can be fed as a nested pick.
        var office = Get<BlockTableRecord>(blockId).Cast<ObjectId>().First(id => Get<MText>(id).Contents == "Office");
        // Two identical picks are queued, one for each GetNestedElement call below.
        document.Editor.Input.Enqueue((office, reference.BlockTransform, new[] { referenceId }));
        document.Editor.Input.Enqueue((office, reference.BlockTransform, new[] { referenceId }));

        var picked = EditorUtils.GetNestedElement(db, document.Editor, "", typeof(MText), typeof(DBText));
        Service.ImportTextFromXref(db, picked.ObjectId, picked.Transform, picked.GetContainers().Last());
        // Only "Office" and "Hall", which share the picked text's layer and height, come across.
        Assert.Equal(new[] { "Hall", "Office" }, Contents(db));
        // (10,10) in the xref plus the (100,0) insertion gives (110,10).
        Assert.Equal(P(110, 10), All<MText>(db).Single(t => t.Contents == "Office").Location);

        picked = EditorUtils.GetNestedElement(db, document.Editor, "", typeof(MText), typeof(DBText));
        // Copying takes just the picked text, adding a second "Office".
        Service.CopyTextFromXref(db, picked.ObjectId, picked.Transform);
        Assert.Equal(new[] { "Hall", "Office", "Office" }, Contents(db));
        Assert.All(All<MText>(db), t => Assert.Equal("ZONING", t.Layer));
        File.Delete(path);
    }
}
