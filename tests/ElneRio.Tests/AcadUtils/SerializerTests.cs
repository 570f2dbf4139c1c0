using Autodesk.AutoCAD.DatabaseServices;
using ZENVERO.Acad.Utils;
using ZENVERO.Models.Models;

namespace ElneRio.Tests.AcadUtils;

// The zoning kept in the drawing, as ZoningService.Save and Load keep it: Serializer.SaveToDwg into the
// drawing's database, the drawing saved and opened again, Serializer.LoadFromDwg with the temp path.
public class SerializerTests
{
    private static readonly string TempPath = Directory.CreateTempSubdirectory().FullName;

    private static Database Reopen(Database database)
    {
        var path = Path.Combine(Directory.CreateTempSubdirectory().FullName, "plan.dwg");
        database.SaveAs(path, DwgVersion.Current);
        var reopened = new Database(false, true);
        reopened.ReadDwgFile(path, FileOpenMode.OpenForReadAndAllShare, false, null);
        return reopened;
    }

    [Fact]
    public void A_saved_zoning_loads_back_equal_after_the_drawing_is_saved_and_reopened()
    {
        var database = new Database(false, true);
        var zoning = new Zoning { Id = "zoning-1", DrawingFile = new FileInfo(Path.Combine(TempPath, "plan.dwg")) };
        using (var transaction = database.TransactionManager.StartTransaction())
        {
            // Each zone added saves the zoning again, inside the command's transaction.
            foreach (var name in new[] { "Hall", "Kitchen", "Bedroom 1", "Bedroom 2", "Bathroom" })
            {
                var outline = Drawing.AddPolyline(database, transaction, "ZONING", (0, 0), (4, 0), (4, 3), (0, 3));
                var text = Drawing.AddMText(database, transaction, "ZONING", name, 2, 1.5);
                zoning.Zones.Add(new Zone { Name = name, PolylineId = outline.Handle.Value, TextId = text.Handle.Value, IslandsId = new List<long>() });
                Serializer.SaveToDwg(database, zoning);
            }

            transaction.Commit();
        }

        Assert.True(Newtonsoft.Json.JsonConvert.SerializeObject(zoning).Length > 127 * 3);
        var reopened = Reopen(database);
        var loaded = Assert.IsType<Zoning>(Serializer.LoadFromDwg(reopened, nameof(Zoning), TempPath));

        Assert.Equal("zoning-1", loaded.Id);
        Assert.Equal(zoning.DrawingFile.FullName, loaded.DrawingFile.FullName);
        Assert.Equal(zoning.Zones.Select(z => (z.Id, z.Name, z.PolylineId, z.TextId)), loaded.Zones.Select(z => (z.Id, z.Name, z.PolylineId, z.TextId)));
        using var check = reopened.TransactionManager.StartTransaction();
        foreach (var zone in loaded.Zones)
        {
            Assert.IsType<Polyline>(check.GetObject(reopened.GetObjectId(zone.PolylineId), OpenMode.ForRead));
            Assert.Equal(zone.Name, ((MText)check.GetObject(reopened.GetObjectId(zone.TextId), OpenMode.ForRead)).Contents);
        }
    }

    // Through the current reader only: LoadFromDwg then tries the legacy one, whose body names a WPF
    // MessageBox and so can't be compiled here.
    [Fact]
    public void A_drawing_without_a_zoning_loads_nothing()
    {
        var database = new Database(false, true);

        Assert.Null(Serializer.LoadFromDwg_V2025(database, nameof(Zoning) + "2025"));
        Assert.Null(Serializer.LoadFromDwg_V2025(Reopen(database), nameof(Zoning) + "2025"));
    }
}
