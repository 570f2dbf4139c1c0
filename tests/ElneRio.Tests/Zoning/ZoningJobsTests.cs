using System.Reflection;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using BELNOVIK.Switch.Utils.Extensions;
using ElneRio.Commands.Zoning;
using ZENVERO.Acad.BusinessLogic.Services.Interfaces;
using ZENVERO.Acad.Utils;
using ZENVERO.BusinessLogic.Services.Interfaces;
using ZENVERO.Models.Models;

namespace ElneRio.Tests.ZoningJobs;

// The zoning jobs of ZoningCommands and ZoningToolsCommands (their bodies, as CommandsManager.Run calls
// them under the document lock, the zoning drawing's folder current) and of the browser palette
// (through the services it calls with the arguments it passes), on a user's drawing opened as a
// stand-in document.
[Collection(AcadServices.AcadDocuments.Name)]
public class ZoningJobsTests : AcadServices.AcadDocumentTest
{
    private IZoningService _zoning => Service<IZoningService>();

    private static string Layer(Zone zone, string kind) => $"ZENVERO-{kind}-Zone-{zone.Name.CleanFileNameAndAccents()}-{zone.Id}";

    private static bool Run<T>(string body, ZoningDrawing drawing) where T : new()
    {
        var commands = new T();
        var context = (IContextService)typeof(T).GetField("_contextService", BindingFlags.NonPublic | BindingFlags.Instance)!.GetValue(commands);
        context.CurrentFolder = new Folder { Zoning = drawing.Zoning };
        using (drawing.Document.LockDocument())
            return (bool)typeof(T).GetMethod(body, BindingFlags.NonPublic | BindingFlags.Instance, [typeof(Document)])!.Invoke(commands, [drawing.Document]);
    }

    // The zone colours below are those of the project's language, English.
    internal static void AutoZoning(ZoningDrawing drawing)
    {
        Project.Instance.Locale = "en";
        Assert.True(Run<ZoningCommands>("AutoZoning", drawing));
    }

    [Fact]
    public void FZAZONING_pairs_each_ZONING_outline_with_its_text_builds_the_zones_and_sector_and_saves_them()
    {
        using var drawing = new ZoningDrawing();
        AutoZoning(drawing);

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
        foreach (var pick in new object[] { drawing.Id(drawing.OfficeText), drawing.Id(drawing.Office), drawing.Id(drawing.Island), "" })
            drawing.Document.Editor.Input.Enqueue(pick);

        Assert.True(Run<ZoningCommands>("NewZone", drawing));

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
        drawing.Document.Editor.Input.Enqueue(drawing.Id(drawing.OfficeText));
        drawing.Document.Editor.Input.Enqueue(drawing.Id(drawing.Office));

        Assert.True(Run<ZoningCommands>("NewZone", drawing));

        Assert.Empty(Assert.Single(_zoning.Load(drawing.Database).Zones).IslandsId);
    }

    [Fact]
    public void FZRESETZONING_removes_the_zones_their_layers_and_the_sector()
    {
        using var drawing = new ZoningDrawing();
        AutoZoning(drawing);
        var zones = drawing.Zoning.Zones.ToList();

        Assert.True(Run<ZoningCommands>("ResetZoning", drawing));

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

    // FZMEASURE: a door picked 90 units wide makes the drawing centimetres, 36 units wide inches; the
    // zoning is marked measured and saved into the drawing.
    [Theory]
    [InlineData(90, UnitsValue.Centimeters)]
    [InlineData(36, UnitsValue.Inches)]
    public void FZMEASURE_sets_the_unit_from_a_picked_door_and_marks_the_zoning_measured(double doorWidth, UnitsValue unit)
    {
        using var drawing = new ZoningDrawing();
        drawing.Document.Editor.Input.Enqueue(new Point3d(10, 10, 0));
        drawing.Document.Editor.Input.Enqueue(new Point3d(10 + doorWidth, 10, 0));

        Assert.True(Run<ZoningCommands>("CheckMeasure", drawing));

        Assert.Equal(unit, drawing.Database.Insunits);
        Assert.True(_zoning.Load(drawing.Database).HasValidMeasure);
    }

    // FZSETUCS from the UCS a first FZSETUCS set: the points are picked in that UCS.
    [Fact]
    public void FZSETUCS_twice_puts_the_origin_at_the_first_picked_point_and_X_towards_the_second()
    {
        using var drawing = new ZoningDrawing();
        var editor = drawing.Document.Editor;
        foreach (var point in new[] { new Point3d(100, 200, 0), new Point3d(100, 300, 0), new Point3d(1000, 1500, 0), new Point3d(2000, 1500, 0) })
            editor.Input.Enqueue(point);

        Assert.True(Run<ZoningCommands>("SetUcs", drawing));
        Assert.True(Run<ZoningCommands>("SetUcs", drawing));

        // The first UCS has its origin at (100,200) and X along world Y: (1000,1500) in it is (-1400,1200).
        var ucs = editor.CurrentUserCoordinateSystem.CoordinateSystem3d;
        Assert.True(ucs.Origin.IsEqualTo(new Point3d(-1400, 1200, 0)), ucs.Origin.ToString());
        Assert.True(ucs.Xaxis.IsEqualTo(Vector3d.YAxis), ucs.Xaxis.ToString());
    }

    // With a pickfirst set every zone picked gets the colour; without, each zone picked in turn until Esc.
    [Fact]
    public void FZFILLCOLOR_colours_the_picked_zones_with_the_rgb_given()
    {
        using var drawing = new ZoningDrawing();
        AutoZoning(drawing);
        var (corridor, office) = (drawing.Zoning.Zones[0], drawing.Zoning.Zones[1]);
        var editor = drawing.Document.Editor;
        string Colour(Zone zone)
        {
            using var tr = drawing.Database.TransactionManager.StartTransaction();
            return drawing.Read<Hatch>(tr, zone.WorkHatchId).Color.ColorNameForDisplay;
        }

        editor.SetImpliedSelection([drawing.Id(drawing.OfficeText)]);
        editor.Input.Enqueue("10,20,30");
        Assert.True(Run<ZoningCommands>("FillColor", drawing));
        Assert.Equal(("10,20,30", "132,143,157"), (Colour(office), Colour(corridor)));

        editor.SetImpliedSelection([]);
        foreach (var answer in new object[] { "40,50,60", drawing.Id(corridor.WorkHatchId), PromptStatus.Cancel })
            editor.Input.Enqueue(answer);
        Assert.False(Run<ZoningCommands>("FillColor", drawing));
        Assert.Equal(("10,20,30", "40,50,60"), (Colour(office), Colour(corridor)));
        Assert.Equal("40,50,60", Colour(_zoning.Load(drawing.Database).Zones[0]));
    }

    // FZSELECT / FZTEXTSELECT: the ZONING polylines and texts become the pickfirst set. They are only
    // read, so a ZONING layer the user locked doesn't stop them (the stand-in itself doesn't refuse
    // write opens on locked layers).
    [Fact]
    public void FZSELECT_and_FZTEXTSELECT_select_the_ZONING_outlines_and_texts()
    {
        using var drawing = new ZoningDrawing();
        using (var tr = drawing.Database.TransactionManager.StartTransaction())
        {
            var zoningLayer = (LayerTableRecord)tr.GetObject(((LayerTable)tr.GetObject(drawing.Database.LayerTableId, OpenMode.ForRead))["ZONING"], OpenMode.ForWrite);
            zoningLayer.IsLocked = true;
            AcadUtils.Drawing.AddMText(drawing.Database, tr, "0", "Note", 100, 100);
            tr.Commit();
        }
        long[] Selected() => drawing.Document.Editor.SelectImplied().Value.GetObjectIds().Select(id => id.Handle.Value).Order().ToArray();

        Assert.True(Run<ZoningToolsCommands>("SelectPluginEntities", drawing));
        Assert.Equal(new[] { drawing.Office, drawing.Island, drawing.Corridor, drawing.OfficeText }.Order(), Selected());
        Assert.True(Run<ZoningToolsCommands>("SelectPluginTexts", drawing));
        Assert.Equal(new[] { drawing.OfficeText }, Selected());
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

    // The browser palette's DuplicateFolder: the zoned drawing, saved and closed, is copied into the new
    // folder (AddZoningFile with it as template), reset closed (ResetZonsing) and saved with the new
    // zoning: the copy keeps the user's outlines and texts but no zone, the source keeps its zones.
    [Fact]
    public void A_duplicated_zoning_folder_starts_with_the_drawing_but_no_zones()
    {
        using var source = new ZoningDrawing();
        AutoZoning(source);
        source.Database.SaveAs(source.Path, DwgVersion.Current);
        source.Document.CloseAndDiscard();
        var project = new Project { Id = Guid.NewGuid().ToString() };
        var copy = new Folder { Name = "Level 1 copy" };
        try
        {
            _zoning.AddZoningFile(project, copy, source.Path);
            copy.Zoning.MasterLayer = new MasterLayer();
            _zoning.ResetZonsing(copy.Zoning.DrawingFile.FullName);
            copy.Zoning.HasValidMeasure = true;
            copy.Zoning.DeletedZones = new List<Zone>();
            _zoning.Save(copy.Zoning);

            var loaded = _zoning.LoadWithoutOpen(project, copy);
            Assert.True(loaded.HasValidMeasure && loaded.Zones.Count == 0 && loaded.DeletedZones.Count == 0 && loaded.Sector == null);
            var db = new Database(false, true);
            db.ReadDwgFile(copy.Zoning.DrawingFile.FullName, FileShare.ReadWrite, false, "");
            using (var tr = db.TransactionManager.StartTransaction())
            {
                var modelSpace = (BlockTableRecord)tr.GetObject(SymbolUtilityServices.GetBlockModelSpaceId(db), OpenMode.ForRead);
                Assert.Equal(5, modelSpace.Cast<ObjectId>().Count(id => ((Entity)tr.GetObject(id, OpenMode.ForRead)).Layer == "ZONING"));
                Assert.DoesNotContain(((LayerTable)tr.GetObject(db.LayerTableId, OpenMode.ForRead)).Cast<ObjectId>(), id => ((LayerTableRecord)tr.GetObject(id, OpenMode.ForRead)).Name.StartsWith("ZENVERO-"));
            }
            var sourceDb = new Database(false, true);
            sourceDb.ReadDwgFile(source.Path, FileShare.ReadWrite, false, "");
            Assert.Equal(2, _zoning.Load(sourceDb).Zones.Count);
        }
        finally
        {
            Directory.Delete(Path.GetDirectoryName(Path.GetDirectoryName(_zoning.GetDrawingFilePath(project, copy))), true);
        }
    }

    [Fact]
    public void Renaming_a_zone_renames_its_text_and_layers_and_deleting_it_removes_what_it_made()
    {
        using var drawing = new ZoningDrawing();
        AutoZoning(drawing);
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

    // Each zone change makes the sector again, erasing all that lies on its layer, which the plug-in
    // keeps locked: a leftover of an earlier run there goes too.
    [Fact]
    public void Making_the_sector_again_erases_what_was_left_on_its_locked_layer()
    {
        using var drawing = new ZoningDrawing();
        AutoZoning(drawing);
        var leftover = new Line(Point3d.Origin, new Point3d(1, 0, 0)) { Layer = "ZENVERO-Sector" };
        using (var tr = drawing.Database.TransactionManager.StartTransaction())
        {
            ((BlockTableRecord)tr.GetObject(SymbolUtilityServices.GetBlockModelSpaceId(drawing.Database), OpenMode.ForWrite)).AppendEntity(leftover);
            tr.AddNewlyCreatedDBObject(leftover, true);
            tr.Commit();
        }

        _zoning.DeleteZone(drawing.Zoning, drawing.Zoning.Zones[0]);

        Assert.True(leftover.ObjectId.IsErased);
    }

    // The browser palette's hatch switch (ShowHideAllHatch, CheckHasHatch) and its invalidation of a zone
    // whose plan went away: the drawn outline and text move to the red DELETED layer.
    [Fact]
    public void The_palette_hides_and_shows_the_hatches_and_invalidates_a_zone()
    {
        using var drawing = new ZoningDrawing();
        AutoZoning(drawing);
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
        AutoZoning(drawing);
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
