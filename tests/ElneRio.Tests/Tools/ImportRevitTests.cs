/*
 * Writes a JSON export and a matching drawing into a temporary folder, then checks how the import
 * service reads them. The constructor builds both files for every test. The JSON lists one sector
 * with four zones. The drawing holds hatches and texts tagged with REVIT xdata, whose element ids
 * link them to those zones. One test attaches the drawing as an xref to a new ZONING drawing and
 * checks which zones are created, with their outlines, texts and colours. Another checks the
 * errors for an unknown sector or a missing xref. The last opens the export itself and cleans it.
 */
using Autodesk.AutoCAD.DatabaseServices;
using ElneRio.Tests.AcadServices;
using Newtonsoft.Json;
using ZENVERO.Acad.BusinessLogic.Services.Interfaces;
using ZENVERO.Models.Models;
using ZENVERO.Models.Models.Revit;
using static ElneRio.Tests.Tools.ToolDrawing;

namespace ElneRio.Tests.Tools;

/// <summary>
/// FZImportRevit and FZImportRevitCleanXRef: a Revit export (its JSON and the drawing attached as
/// an xref, whose hatches and texts carry the REVIT xdata) read by the import service as
/// ZoningToolsCommands calls it.
/// </summary>
[Collection(AcadDocuments.Name)]
public class ImportRevitTests : AcadDocumentTest, IDisposable
{
    private readonly string _folder = Directory.CreateTempSubdirectory().FullName;
    private string Json => Path.Combine(_folder, "export.json");
    private string Export => Path.Combine(_folder, "export.dwg");

    void IDisposable.Dispose()
    {
        Dispose();
        Directory.Delete(_folder, true);
    }

    /// <summary>
    /// A zone's filled region id is its hatch element id, and its text note id is that id plus 100,
    /// so zone 201 pairs with text 301.
    /// </summary>
    private static FcZoneDto Zone(string name, int type, int id) => new() { Name = name, Type = type, SectorFilledRegionId = id, TextNoteId = id + 100 };

    /// <summary>
    /// The xdata is group 1001 with the REVIT application name, followed by three group 1000
    /// strings; the last string is the element id as text.
    /// </summary>
    private static T Revit<T>(T entity, int elementId) where T : Entity
    {
        entity.XData = new ResultBuffer(new TypedValue(1001, "REVIT"), new TypedValue(1000, "FilledRegion"), new TypedValue(1000, "view"), new TypedValue(1000, elementId.ToString()));
        return entity;
    }

    /// <summary>
    /// Level 1 / Sector A of the JSON lists four zones; the export drawing holds the sector's hatch,
    /// the hatches and texts of two of them and the hatch alone of a third.
    /// </summary>
    public ImportRevitTests()
    {
        // Kitchen (204) gets a hatch in the drawing but no text, and Store (203) gets neither. Id
        // 900 is the sector's own region.
        var sector = new FcSectorDto { Name = "Sector A", FilledRegionId = 900, Zones = new() { Zone("Office 1", 0, 201), Zone("Hall", 1, 202), Zone("Store", 2, 203), Zone("Kitchen", 3, 204) } };
        File.WriteAllText(Json, JsonConvert.SerializeObject(new FcProjectDto { Zonings = new() { new FcZoningDto { Levels = new() { new FcLevelDto { Name = "Level 1", Sectors = new() { sector } } } } } }));
        var export = Layers(new Database(true, true), "A-AREA");
        // Three 10 by 10 squares sit side by side at x 0, 10 and 20, and the 30 by 10 outline
        // covering them is the sector boundary.
        var boundaries = Add(export, Square("A-AREA", 0, 0, 10), Square("A-AREA", 10, 0, 10), Square("A-AREA", 20, 0, 10), Polyline("A-AREA", true, 0, 0, 30, 0, 30, 10, 0, 10));
        // Hatches pair with boundaries by position: 201 with the square at x 0, 202 with x 10, 204
        // with x 20, and 900 with the large outline. Each boundary is erased once its loop is
        // added, so the hatches are left with no boundary polylines.
        var hatches = new[] { 201, 202, 204, 900 }.Select((elementId, i) =>
        {
            var hatch = Revit(new Hatch { Layer = "A-AREA" }, elementId);
            Add(export, hatch);
            using var tr = export.TransactionManager.StartTransaction();
            ((Hatch)tr.GetObject(hatch.ObjectId, OpenMode.ForWrite)).AppendLoop(HatchLoopTypes.Outermost, new ObjectIdCollection(new[] { boundaries[i] }));
            tr.GetObject(boundaries[i], OpenMode.ForWrite).Erase();
            tr.Commit();
            return hatch;
        }).ToList();
        // Only the OFFICE 1 and HALL texts carry the tag. The North text has no xdata and belongs
        // to no zone.
        Add(export, Revit(Text("A-AREA", "OFFICE 1", 5, 5), 301), Revit(Text("A-AREA", "HALL", 15, 5), 302), Text("A-AREA", "North", 10, 20));
        export.SaveAs(Export, DwgVersion.Current);
    }

    [Fact]
    public void TheZonesFoundBecomeZoningZonesColouredByType()
    {
        Document = New("ZONING");
        var db = Document.Database;
        using (var tr = db.TransactionManager.StartTransaction())
        {
            // The reference at the origin places the attached export in model space, where the
            // import looks for it.
            Add(db, new BlockReference(P(0, 0), db.AttachXref(Export, "export")));
            tr.Commit();
        }
        // Saving gives db.Filename a path, which the zoning's DrawingFile then takes.
        db.SaveAs(Path.Combine(_folder, "zoning.dwg"), DwgVersion.Current);
        var zoning = new Zoning { Id = Guid.NewGuid().ToString(), DrawingFile = new FileInfo(db.Filename) };

        var errors = Service<IImportRevitService>().ImportRevit(Document, Json, "Level 1", "Sector A", zoning);

        // Kitchen and Store, the two zones missing a text or a hatch, come back as errors 4 and 3
        // in that order, and neither becomes a zone.
        Assert.Equal(new[] { (4, "Kitchen"), (3, "Store") }, errors.Select(e => (e.NumError, e.Param)));
        Assert.Equal(new[] { "Hall", "Office 1" }, zoning.Zones.Select(z => z.Name).Order());
        // Office 1 has type 0 and Hall has type 1, so each expects the colour of its type. An
        // outline area of 100 with min X 0 or 10 shows that each outline retraces the square its
        // hatch filled.
        foreach (var (name, rgb, x) in new[] { ("Office 1", (5, 153, 224), 0), ("Hall", (252, 153, 23), 10) })
        {
            var zone = zoning.Zones.Single(z => z.Name == name);
            var outline = Get<Polyline>(db.GetObjectId(false, new Handle(zone.PolylineId), 0));
            Assert.Equal(("ZONING", 100.0, (double)x), (outline.Layer, Math.Round(outline.Area, 6), outline.GeometricExtents.MinPoint.X));
            Assert.Equal(name, Get<MText>(db.GetObjectId(false, new Handle(zone.TextId), 0)).Contents);
            var colour = Get<Hatch>(db.GetObjectId(false, new Handle(zone.WorkHatchId), 0)).Color;
            Assert.Equal(rgb, (colour.Red, colour.Green, colour.Blue));
        }
    }

    [Fact]
    public void AnUnknownSectorOrNoXrefStopsTheImport()
    {
        Document = New("ZONING");
        var service = Service<IImportRevitService>();
        // Error 1 comes back for a sector the JSON lacks. Error 2 comes back for a new drawing
        // with no xref, checked here with an empty level and a lower-case sector name.
        Assert.Equal(1, Assert.Single(service.ImportRevit(Document, Json, "Level 1", "Sector B", new Zoning())).NumError);
        Assert.Equal(2, Assert.Single(service.ImportRevit(Document, Json, "", "sector a", new Zoning())).NumError);
    }

    [Fact]
    public void CleaningTheExportErasesTheSectorsRevitHatchesAndTexts()
    {
        // The export drawing is opened directly here, not attached as an xref.
        Document = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.Open(Export);

        Service<IImportRevitService>().ImportRevitCleanXRef(Document, Json, "Level 1", "Sector A");

        // Every hatch was tagged, the sector's included, so none remain. Of the texts, only the
        // untagged North survives.
        Assert.Empty(All<Hatch>(Document.Database));
        Assert.Equal("North", Assert.Single(All<MText>(Document.Database)).Contents);
    }
}
