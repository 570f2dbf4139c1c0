using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using ZENVERO.Acad.BusinessLogic.Services.Interfaces;
using ZENVERO.Models.Models;

namespace ElneRio.Tests.AcadServices;

[Collection(AcadDocuments.Name)]
public class PlanItemsTests : AcadDocumentTest
{
    /// <summary>
    /// The observation markers of a plan drawn as the browser palette asks IDrawingService to: the
    /// shipped BlocksItems.dwg has no block for the module's icon, so the generic marker is used,
    /// on the status layer, numbered, with the state the selection switches.
    /// </summary>
    [Fact]
    public void An_observation_of_a_module_without_its_own_marker_gets_the_generic_one()
    {
        var path = Path.Combine(Directory.CreateTempSubdirectory().FullName, "plan.dwg");
        new Database(true, true).SaveAs(path, DwgVersion.Current);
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
        var number = (AttributeReference)transaction.GetObject(Assert.Single(marker.AttributeCollection.Cast<ObjectId>()), OpenMode.ForRead);
        Assert.Equal(("NUM", "#42"), (number.Tag, number.TextString));
        Assert.Contains(marker.DynamicBlockReferencePropertyCollection, p => p.PropertyName == "Visibilité1");
    }
}
