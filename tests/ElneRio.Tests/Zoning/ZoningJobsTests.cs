using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using BELNOVIK.Switch.Utils.Extensions;
using ZENVERO.Acad.BusinessLogic.Services.Interfaces;
using ZENVERO.Acad.Utils;
using ZENVERO.BusinessLogic.Services.Interfaces;
using ZENVERO.Models.Models;

namespace ElneRio.Tests.ZoningJobs;

// The zoning jobs of ZoningCommands, ZoningToolsCommands and the browser palette, through the services
// they call with the arguments they pass, on a user's drawing opened as a stand-in document.
[Collection(AcadServices.AcadDocuments.Name)]
public class ZoningJobsTests : AcadServices.AcadDocumentTest
{
    private IZoningService _zoning => Service<IZoningService>();

    private static string Layer(Zone zone, string kind) => $"ZENVERO-{kind}-Zone-{zone.Name.CleanFileNameAndAccents()}-{zone.Id}";

    [Fact]
    public void FZAZONING_pairs_each_ZONING_outline_with_its_text_builds_the_zones_and_sector_and_saves_them()
    {
        using var drawing = new ZoningDrawing();
        Project.Instance.Locale = "en";
        drawing.AutoZoning(_zoning);

        var zoning = drawing.Zoning;
        Assert.Equal(new[] { "Corridor", "Office 1" }, zoning.Zones.Select(z => z.Name));
        var (corridor, office) = (zoning.Zones[0], zoning.Zones[1]);
        Assert.Equal((drawing.Office, drawing.OfficeText), (office.PolylineId, office.TextId));
        Assert.Equal(new[] { drawing.Island }, office.IslandsId);
        Assert.Equal(drawing.Corridor, corridor.PolylineId);
        Assert.Empty(corridor.IslandsId);

        using var tr = drawing.Database.TransactionManager.StartTransaction();
        foreach (var (zone, color) in new[] { (office, "76,171,242"), (corridor, "132,143,157") })
        {
            var work = drawing.Read<Hatch>(tr, zone.WorkHatchId);
            Assert.Equal((Layer(zone, "WorkH"), color, 1 + zone.IslandsId.Count), (work.Layer, work.Color.ColorNameForDisplay, work.NumberOfLoops));
            var outline = drawing.Read<Polyline>(tr, zone.OutlinePolylineId);
            var drawn = drawing.Read<Polyline>(tr, zone.PolylineId);
            Assert.Equal(Layer(zone, "OutH"), outline.Layer);
            Assert.True(GeometryUtils.IsPolylineFullyInPolyline(drawn, outline));
            var band = drawing.Read<Hatch>(tr, zone.OutlineHatchId);
            Assert.Equal((Layer(zone, "OutH"), 2 + zone.IslandsId.Count), (band.Layer, band.NumberOfLoops));
        }
        var sector = drawing.Read<Polyline>(tr, zoning.Sector.PolylineId);
        Assert.Equal("ZENVERO-Sector", sector.Layer);
        Assert.All(zoning.Zones, z => Assert.True(GeometryUtils.IsPolylineFullyInPolyline(drawing.Read<Polyline>(tr, z.PolylineId), sector)));
        Assert.Equal("ZENVERO-Sector", drawing.Read<Hatch>(tr, zoning.Sector.HatchId).Layer);

        var saved = _zoning.Load(drawing.Database);
        Assert.Equal(zoning.Zones.Select(z => (z.Id, z.Name, z.WorkHatchId)), saved.Zones.Select(z => (z.Id, z.Name, z.WorkHatchId)));
        Assert.Equal(zoning.Sector.HatchId, saved.Sector.HatchId);
    }

    [Fact]
    public void FZZONE_makes_a_zone_of_the_picked_text_outline_and_islands()
    {
        using var drawing = new ZoningDrawing();
        var editor = drawing.Document.Editor;
        foreach (var pick in new[] { drawing.OfficeText, drawing.Office, drawing.Island })
            editor.Input.Enqueue(drawing.Id(pick));
        editor.Input.Enqueue("");

        using (drawing.Document.LockDocument())
        using (var tr = drawing.Database.TransactionManager.StartTransaction())
        {
            var text = (MText)EditorUtils.GetEntity(tr, editor, "text", typeof(MText));
            var outline = EditorUtils.GetPolygone(tr, editor, "polyline");
            var islands = EditorUtils.GetMultipleEntities(tr, editor, "islands", typeof(Polyline));
            _zoning.AddZone(drawing.Zoning, drawing.Database, tr, text, outline, islands);
            tr.Commit();
        }

        var zone = Assert.Single(_zoning.Load(drawing.Database).Zones);
        Assert.Equal(("Office 1", drawing.Office, drawing.OfficeText), (zone.Name, zone.PolylineId, zone.TextId));
        Assert.Equal(new[] { drawing.Island }, zone.IslandsId);
        Assert.Contains(Layer(zone, "WorkH"), drawing.Layers());
        Assert.NotNull(drawing.Zoning.Sector);
        using var check = drawing.Database.TransactionManager.StartTransaction();
        Assert.Equal("Office 1", drawing.Read<MText>(check, drawing.OfficeText).Contents);
    }

    // Esc at the island prompt gives no island list (null), which IZoneService.AddZone takes for "no islands".
    [Fact]
    public void FZZONE_with_Esc_at_the_island_prompt_makes_a_zone_without_islands()
    {
        using var drawing = new ZoningDrawing();
        var editor = drawing.Document.Editor;
        editor.Input.Enqueue(drawing.Id(drawing.OfficeText));
        editor.Input.Enqueue(drawing.Id(drawing.Office));

        using (drawing.Document.LockDocument())
        using (var tr = drawing.Database.TransactionManager.StartTransaction())
        {
            var text = (MText)EditorUtils.GetEntity(tr, editor, "text", typeof(MText));
            var outline = EditorUtils.GetPolygone(tr, editor, "polyline");
            _zoning.AddZone(drawing.Zoning, drawing.Database, tr, text, outline, EditorUtils.GetMultipleEntities(tr, editor, "islands", typeof(Polyline)));
            tr.Commit();
        }

        Assert.Empty(Assert.Single(_zoning.Load(drawing.Database).Zones).IslandsId);
    }

    [Fact]
    public void FZRESETZONING_removes_the_zones_their_layers_and_the_sector()
    {
        using var drawing = new ZoningDrawing();
        drawing.AutoZoning(_zoning);
        var zones = drawing.Zoning.Zones.ToList();

        using (drawing.Document.LockDocument())
        using (var tr = drawing.Database.TransactionManager.StartTransaction())
        {
            _zoning.ResetZoning(drawing.Zoning, drawing.Database, tr);
            tr.Commit();
        }

        Assert.DoesNotContain(drawing.Layers(), l => l.Contains("ZENVERO-"));
        Assert.Contains("ZONING", drawing.Layers());
        var saved = _zoning.Load(drawing.Database);
        Assert.Empty(saved.Zones);
        Assert.Null(saved.Sector);
        Assert.Equal(zones.Select(z => z.Id), saved.DeletedZones.Select(z => z.Id));
        using var check = drawing.Database.TransactionManager.StartTransaction();
        var modelSpace = (BlockTableRecord)check.GetObject(SymbolUtilityServices.GetBlockModelSpaceId(drawing.Database), OpenMode.ForRead);
        Assert.Equal(new[] { "ZONING" }, modelSpace.Cast<ObjectId>().Select(id => ((Entity)check.GetObject(id, OpenMode.ForRead)).Layer).Distinct());
    }

    // FZMEASURE: a door picked 90 units wide makes the drawing centimetres; the zoning is then marked
    // measured and saved into the drawing.
    [Fact]
    public void FZMEASURE_sets_the_unit_from_a_picked_door_and_marks_the_zoning_measured()
    {
        using var drawing = new ZoningDrawing();
        var editor = drawing.Document.Editor;
        editor.Input.Enqueue(new Point3d(10, 10, 0));
        editor.Input.Enqueue(new Point3d(100, 10, 0));

        Assert.True(EditorUtils.GetPairOfPoint(editor, out var p1, out var p2));
        var unit = GeometryUtils.FindUnit(new Line(p1, p2).Length, 0.65, 1.15);
        Assert.Equal(UnitsValue.Centimeters, unit);
        drawing.Database.Insunits = unit;
        drawing.Zoning.HasValidMeasure = true;
        _zoning.Save(drawing.Database, drawing.Zoning);
        drawing.Database.AutoStyleHeight();
        drawing.Database.SaveAs(drawing.Path, DwgVersion.Current);

        var reread = new Database(false, true);
        reread.ReadDwgFile(drawing.Path, FileShare.ReadWrite, false, "");
        Assert.Equal(UnitsValue.Centimeters, reread.Insunits);
        Assert.True(_zoning.Load(reread).HasValidMeasure);
    }

    [Fact]
    public void FZFILLCOLOR_colours_the_picked_zones_with_the_rgb_given()
    {
        using var drawing = new ZoningDrawing();
        drawing.AutoZoning(_zoning);
        var (corridor, office) = (drawing.Zoning.Zones[0], drawing.Zoning.Zones[1]);

        _zoning.SetZonesColorFromObjectId(drawing.Zoning, drawing.Database, new[] { drawing.Id(drawing.OfficeText) }, "10,20,30");

        using var tr = drawing.Database.TransactionManager.StartTransaction();
        Assert.Equal("10,20,30", drawing.Read<Hatch>(tr, office.WorkHatchId).Color.ColorNameForDisplay);
        Assert.Equal("132,143,157", drawing.Read<Hatch>(tr, corridor.WorkHatchId).Color.ColorNameForDisplay);
    }

    // ZoneColors: a keyword of the project's language at the start of the name or of one of its words,
    // accents ignored, the longest keyword first; otherwise orange.
    [Theory]
    [InlineData("en", "Office 12", "76,171,242")]
    [InlineData("en", "Main stairs", "235,187,28")]
    [InlineData("en", "Back corridor", "132,143,157")]
    [InlineData("en", "PostOffice", "255,128,41")]
    [InlineData("fr", "Séjour", "76,171,242")]
    [InlineData("fr", "Local technique", "255,128,41")]
    [InlineData("", "Terrace", "73,203,12")]
    public void Zones_take_the_colour_of_their_names_keyword(string locale, string name, string rgb)
    {
        Project.Instance.Locale = locale;
        Assert.Equal(rgb, Service<IZoneColorService>().GetZoneColor(new Zone { Name = name }).ColorNameForDisplay);
        Project.Instance.Locale = "en";
    }

    // The browser palette's new zoning: AddZoningFile puts the template in the folder cache, the master
    // plan is set (SetMasterPlan), Save(zoning) writes into the closed drawing; LoadWithoutOpen reads it
    // back from the folder cache without opening it.
    [Fact]
    public void A_zoning_saved_into_its_closed_drawing_loads_back_without_opening_it()
    {
        var project = new Project { Id = Guid.NewGuid().ToString() };
        var folder = new Folder { Name = "Level 1" };
        try
        {
            _zoning.AddZoningFile(project, folder);
            folder.Zoning.MasterLayer = new MasterLayer();
            folder.Zoning.Zones.Add(new Zone { Name = "Hall", TextId = 42 });
            _zoning.Save(folder.Zoning);

            var loaded = _zoning.LoadWithoutOpen(project, folder);
            Assert.Equal((folder.Id.ToString(), Path.GetFullPath(_zoning.GetDrawingFilePath(project, folder))), (loaded.Id, loaded.DrawingFile.FullName));
            Assert.Equal(folder.Zoning.Zones.Select(z => (z.Id, z.Name, z.TextId)), loaded.Zones.Select(z => (z.Id, z.Name, z.TextId)));
            Assert.Null(_zoning.LoadWithoutOpen(project, new Folder { Name = "Level 2" }));
        }
        finally
        {
            Directory.Delete(Path.GetDirectoryName(Path.GetDirectoryName(_zoning.GetDrawingFilePath(project, folder))), true);
        }
    }

    [Fact]
    public void Renaming_a_zone_renames_its_text_and_layers_and_deleting_it_removes_what_it_made()
    {
        using var drawing = new ZoningDrawing();
        drawing.AutoZoning(_zoning);
        var office = drawing.Zoning.Zones[1];
        var (workHatch, band) = (office.WorkHatchId, office.OutlineHatchId);

        _zoning.RenameZone(drawing.Zoning, office, "Meeting room");

        Assert.Equal(new[] { "Corridor", "Meeting room" }, _zoning.Load(drawing.Database).Zones.Select(z => z.Name));
        Assert.Contains(Layer(office, "WorkH"), drawing.Layers());
        Assert.Contains(Layer(office, "OutH"), drawing.Layers());
        Assert.DoesNotContain(drawing.Layers(), l => l.Contains("Office"));
        using (var tr = drawing.Database.TransactionManager.StartTransaction())
            Assert.Equal("Meeting room", drawing.Read<MText>(tr, drawing.OfficeText).Contents);

        _zoning.DeleteZone(drawing.Zoning, office);

        var saved = _zoning.Load(drawing.Database);
        Assert.Equal(new[] { "Corridor" }, saved.Zones.Select(z => z.Name));
        Assert.Equal(office.Id, Assert.Single(saved.DeletedZones).Id);
        Assert.DoesNotContain(drawing.Layers(), l => l.Contains("Meeting"));
        Assert.True(drawing.Id(workHatch).IsErased && drawing.Id(band).IsErased && !drawing.Id(drawing.Office).IsErased);
    }

    // The browser palette's hatch switch (ShowHideAllHatch, CheckHasHatch) and its invalidation of a zone
    // whose plan went away: the drawn outline and text move to the red DELETED layer.
    [Fact]
    public void The_palette_hides_and_shows_the_hatches_and_invalidates_a_zone()
    {
        using var drawing = new ZoningDrawing();
        drawing.AutoZoning(_zoning);
        var folder = new Folder { Zoning = drawing.Zoning };
        var (zones, sectors) = (Service<IZoneService>(), Service<ISectorService>());

        zones.ZoneHatchOnOff(folder.Zoning.Zones, folder, true);
        sectors.SectorHatchOnOff(folder, true);
        Assert.False(zones.CheckHasHatchOn(folder) || sectors.CheckHasHatchOn(folder));
        zones.ZoneHatchOnOff(folder.Zoning.Zones, folder, false);
        sectors.SectorHatchOnOff(folder, false);
        Assert.True(zones.CheckHasHatchOn(folder) && sectors.CheckHasHatchOn(folder));

        var corridor = folder.Zoning.Zones[0];
        _zoning.InvalidateZone(folder.Zoning, corridor);
        Assert.Equal(new[] { "Office 1" }, _zoning.Load(drawing.Database).Zones.Select(z => z.Name));
        using var tr = drawing.Database.TransactionManager.StartTransaction();
        Assert.Equal("DELETED", drawing.Read<Polyline>(tr, corridor.PolylineId).Layer);
        Assert.Equal("DELETED", drawing.Read<MText>(tr, corridor.TextId).Layer);
        Assert.DoesNotContain(drawing.Layers(), l => l.Contains("Corridor"));
    }

    // The publish step: Export plots each zone layout and the sector layout, made from FC-Layout.dwg,
    // to <zone id>.pdf and <zoning id>.pdf in the export folder with each export strategy (publish:
    // no work hatches; zone list: default; raw), and leaves the drawing as it was. (GenerateFolderJson,
    // which then writes <zoning id>.json, can't run here: the coordinates ZoneService.GetCoordinate
    // reads are System.Windows points, from WPF's WindowsBase.)
    [Theory]
    [InlineData(false, false)]
    [InlineData(false, true)]
    [InlineData(true, true)]
    public void Export_writes_a_pdf_per_zone_layout_and_for_the_sector_layout(bool isRawExport, bool drawHatches)
    {
        using var drawing = new ZoningDrawing();
        drawing.AutoZoning(_zoning);
        var zoning = drawing.Zoning;
        var exportPath = Path.Combine(drawing.Dir, "Export");
        var before = (drawing.Layouts().Count, drawing.Entities());

        using (drawing.Document.LockDocument())
            _zoning.Export(zoning, drawing.Database, exportPath, null, true, isRawExport, drawHatches, true);

        var expected = zoning.Zones.Select(z => z.Id + ".pdf").Append(zoning.Id + ".pdf").Order();
        Assert.Equal(expected, Directory.GetFiles(exportPath).Select(Path.GetFileName).Order());
        Assert.DoesNotContain(0L, zoning.Zones.Select(z => z.ViewportLayoutId).Append(zoning.Sector.ViewportId));
        Assert.Equal(before, (drawing.Layouts().Count, drawing.Entities()));
    }
}
