using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using ZENVERO.Acad.BusinessLogic.Services.Interfaces;
using ZENVERO.BusinessLogic.Utils.Helpers;
using ZENVERO.Models.Models;

namespace ElneRio.Tests.AcadServices;

[Collection(AcadDocuments.Name)]
public class ZoneLayoutTests : AcadDocumentTest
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
}
