/*
 * Drives the polyline service on new ZONING drawings, with its answers queued on the editor's
 * input. One theory draws a polyline or a rectangle over the first of two 10 by 10 squares, then
 * unites the new shape with the squares it overlaps or cuts it out of them. The other theory picks
 * two vertices of an octagon and removes the vertices between them.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using ElneRio.Tests.AcadServices;
using ZENVERO.Acad.BusinessLogic.Services.Interfaces;
using ZENVERO.Acad.Utils;
using static ElneRio.Tests.Tools.ToolDrawing;

namespace ElneRio.Tests.Tools;

/// <summary>
/// FPAPOLYLINE, FPARECTANGLE, FPCPOLYLINE, FPCRECTANGLE and FPREMOVEVERTEX: the polyline service
/// called as PolylineCommands calls it, on a stand-in drawing (FPMERGE: AcadServices/PolylineMergeTests).
/// </summary>
[Collection(AcadDocuments.Name)]
public class PolylineJobTests : AcadDocumentTest
{
    private IPolylineService Service => Service<IPolylineService>();

    [Theory]
    [InlineData("_.PLINE", false, 175)]
    [InlineData("_.RECTANGLE", false, 175)]
    [InlineData("_.PLINE", true, 75)]
    [InlineData("_.RECTANGLE", true, 75)]
    public void TheLastDrawnPolylineIsUnitedWithOrCutOutOfThoseItOverlaps(string command, bool cut, double area)
    {
        var document = Document = New("ZONING");
        var db = document.Database;
        Add(db, Square("ZONING", 0, 0, 10), Square("ZONING", 30, 0, 10));
        // Both answer sets give the same square from (5,5) to (15,15): the polyline is closed with
        // "C", and the rectangle is given by its two corners.
        var answers = command == "_.PLINE" ? new object[] { P(5, 5), P(15, 5), P(15, 15), P(5, 15), "C" } : new object[] { P(5, 5), P(15, 15) };
        foreach (var answer in answers) document.Editor.Input.Enqueue(answer);

        document.Editor.Command(command);
        // Uniting gives 100 + 100 − 25 of overlap = 175, and cutting gives 100 − 25 = 75. The
        // square at x 30 overlaps nothing and stays at 100.
        if (cut) Service.CutPolyline(db); else Service.AddPolyline(db);

        var polylines = All<Polyline>(db);
        Assert.Equal(new[] { area, 100 }.Order(), polylines.Select(p => Math.Round(p.Area, 6)).Order());
        Assert.All(polylines, p => Assert.Equal("ZONING", p.Layer));
    }

    [Theory]
    [InlineData(1, 4, new[] { 0, 1, 4, 5, 6, 7 })]
    [InlineData(6, 1, new[] { 1, 2, 3, 4, 5, 6 })]
    public void TheVerticesBetweenTwoPicksAreRemoved(int first, int second, int[] kept)
    {
        var document = Document = New("ZONING");
        // The eight vertices lie on a circle of radius 10 at 45° steps, with vertex k at angle
        // k·45°.
        var vertices = Enumerable.Range(0, 8).Select(k => new Point2d(10 * Math.Cos(k * Math.PI / 4), 10 * Math.Sin(k * Math.PI / 4))).ToArray();
        var id = Add(document.Database, Polyline("ZONING", true, vertices.SelectMany(v => new[] { v.X, v.Y }).ToArray()))[0];
        // Each pick lands just past its vertex, on the segment that vertex starts.
        foreach (var k in new[] { first, second })
        {
            // Moving a tenth of the way toward the next vertex, wrapping from 7 back to 0, puts
            // the pick on the segment that starts at vertex k.
            var pick = vertices[k] + (vertices[(k + 1) % 8] - vertices[k]) * 0.1;
            document.Editor.Input.Enqueue((id, new Point3d(pick.X, pick.Y, 0)));
        }

        var pick1 = EditorUtils.GetPolylineVertex(document.Editor, ObjectId.Null);
        var pick2 = EditorUtils.GetPolylineVertex(document.Editor, pick1.ObjectId);
        // Picks 1 and 4 remove vertices 2 and 3. Picks 6 and 1 remove vertices 7 and 0, going
        // across the wrap.
        Service.RemoveVertex(document.Database, document.Editor, pick1, pick2);

        var polyline = Get<Polyline>(id);
        // Vertices are compared in order. In the second case the polyline now starts at vertex 1,
        // since vertex 0 was removed.
        Assert.Equal(kept.Select(k => vertices[k]), Enumerable.Range(0, polyline.NumberOfVertices).Select(polyline.GetPoint2dAt));
    }
}
