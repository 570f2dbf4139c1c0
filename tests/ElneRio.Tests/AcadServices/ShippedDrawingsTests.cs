using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using ZENVERO.Acad.BusinessLogic.Services.Interfaces;
using ZENVERO.BusinessLogic.Utils.Helpers;
using ZENVERO.Models.Models;

namespace ElneRio.Tests.AcadServices;

// The drawings shipped in Resources, as the jobs read them.
[Collection(AcadDocuments.Name)]
public class ShippedDrawingsTests : AcadDocumentTest
{
    /// <summary>
    /// A zoning drawing made from the shipped Zoning.dwt: a zone added from its ZONING outline and
    /// text, then the zone's and the sector's sheets cloned from the shipped FC-Layout.dwg, as the
    /// export does, each with its viewport fitted on the outline.
    /// </summary>
    [Fact]
    public void A_zone_and_its_sector_get_their_sheets_from_the_layout_template()
    {
        Document = Application.DocumentManager.Add(FileUtils.GetResourceFilePath("Zoning.dwt"));
        var zoning = new Zoning { Id = Guid.NewGuid().ToString(), DrawingFile = new FileInfo(Path.Combine(Path.GetTempPath(), "zoning.dwg")) };
        var database = Document.Database;
        using (var transaction = database.TransactionManager.StartTransaction())
        {
            var outline = AcadUtils.Drawing.AddPolyline(database, transaction, "ZONING", (0, 0), (10, 0), (10, 8), (0, 8));
            var text = AcadUtils.Drawing.AddMText(database, transaction, "ZONING", "Office 1", 5, 4);
            Service<IZoningService>().AddZone(zoning, database, transaction, text, outline, new List<Entity>());
            Service<IZoneService>().GenerateLayout(zoning.Zones[0], database, transaction);
            Service<ISectorService>().GenerateLayout(zoning.Sector, database, transaction);
            transaction.Commit();
        }

        var zone = zoning.Zones[0];
        Assert.Equal("ZENVERO-Zone-" + zone.Id, AcadDocuments.Read<Layout>(Document, database.GetObjectId(false, new Handle(zone.LayoutId), 0)).LayoutName);
        Assert.Equal("ZENVERO-Sector", AcadDocuments.Read<Layout>(Document, database.GetObjectId(false, new Handle(zoning.Sector.LayoutId), 0)).LayoutName);
        Assert.NotEqual(0, zone.ViewportLayoutId);
        Assert.NotEqual(0, zoning.Sector.ViewportId);
    }

    /// <summary>
    /// The observation markers of a plan drawn as the browser palette asks IDrawingService to: the
    /// shipped BlocksItems.dwg has no block for the module's icon, so the generic marker is used,
    /// on the status layer, numbered, with the state the selection switches, at its place on the plan.
    /// </summary>
    [Fact]
    public void An_observation_of_a_module_without_its_own_marker_gets_the_generic_one()
    {
        var path = Path.Combine(Directory.CreateTempSubdirectory().FullName, "plan.dwg");
        // The plan is an image whose lower-left corner is at (1000, 500): the marker goes in its middle.
        var planDrawing = new Database(true, true);
        Tools.ToolDrawing.Add(planDrawing, new RasterImage { Orientation = new CoordinateSystem3d(new Point3d(1000, 500, 0), new Vector3d(2000, 0, 0), new Vector3d(0, 1000, 0)) });
        planDrawing.SaveAs(path, DwgVersion.Current);
        var status = new Status { Id = Guid.NewGuid(), LocalizedName = "Open", Color = "#D03020" };
        var module = new Module { Id = Guid.NewGuid(), Type = "Observations", Icon = "pin" };
        var project = new Project { ObservationStatus = { status }, Modules = { module }, ModulesActifs = { module.Id } };
        var plan = new Plan { Observations = { new Observation { LegacyId = "42", Status = status, Module = module, PositionX = 0.5, PositionY = 0.5 } } };

        Service<IDrawingService>().DisplayItems(plan, path, project);

        Document = Application.DocumentManager.MdiActiveDocument;
        using var transaction = Document.Database.TransactionManager.StartTransaction();
        var modelSpace = (BlockTableRecord)transaction.GetObject(SymbolUtilityServices.GetBlockModelSpaceId(Document.Database), OpenMode.ForRead);
        var marker = Assert.Single(modelSpace.Cast<ObjectId>().Select(id => transaction.GetObject(id, OpenMode.ForRead)).OfType<BlockReference>());
        Assert.Equal("ZENVERO-Observ", marker.Name);
        Assert.Equal("ZENVERO-Obs-Open", marker.Layer);
        Assert.Equal(new Point3d(2000, 1000, 0), marker.Position);
        var number = (AttributeReference)transaction.GetObject(Assert.Single(marker.AttributeCollection.Cast<ObjectId>()), OpenMode.ForRead);
        Assert.Equal(("NUM", "#42"), (number.Tag, number.TextString));
        Assert.Contains(marker.DynamicBlockReferencePropertyCollection, p => p.PropertyName == "Visibilité1");
    }

    /// <summary>
    /// The module choice on a plan drawn as the browser palette asks IDrawingService to: the shipped
    /// BlocksItems.dwg holds each served module's own marker, so switching the Observations module
    /// off hides its marker and leaves the form's shown.
    /// </summary>
    [Fact]
    public void Switching_a_module_off_hides_its_markers_and_leaves_the_others_shown()
    {
        var path = Path.Combine(Directory.CreateTempSubdirectory().FullName, "plan.dwg");
        new Database(true, true).SaveAs(path, DwgVersion.Current);
        var status = new Status { Id = Guid.NewGuid(), LocalizedName = "Open", Color = "#D03020" };
        var observations = new Module { Id = Guid.NewGuid(), Type = "Observations", Icon = "observations" };
        var forms = new Module { Id = Guid.NewGuid(), Type = "Forms", Icon = "forms" };
        var project = new Project { ObservationStatus = { status }, Modules = { observations, forms }, ModulesActifs = { observations.Id, forms.Id } };
        var plan = new Plan
        {
            Observations = { new Observation { LegacyId = "1", Status = status, Module = observations, PositionX = 0.2, PositionY = 0.2 } },
            FormInstances = { new FormInstance { LegacyId = "2", Module = forms, PositionX = 0.8, PositionY = 0.8 } },
        };
        var drawing = Service<IDrawingService>();
        drawing.DisplayItems(plan, path, project);

        project.ModulesActifs.Remove(observations.Id);
        drawing.DisplayItemsByModules(plan, path, project);

        Document = Application.DocumentManager.MdiActiveDocument;
        using var transaction = Document.Database.TransactionManager.StartTransaction();
        var modelSpace = (BlockTableRecord)transaction.GetObject(SymbolUtilityServices.GetBlockModelSpaceId(Document.Database), OpenMode.ForRead);
        var markers = modelSpace.Cast<ObjectId>().Select(id => transaction.GetObject(id, OpenMode.ForRead)).OfType<BlockReference>();
        Assert.Equal(new[] { ("ZENVERO-Observ-observations", false), ("ZENVERO-Forms-forms", true) }, markers.Select(m => (m.Name, m.Visible)));
    }
}
