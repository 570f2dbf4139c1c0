/*
 * Checks what the two export strategies do to layers and viewports. ZonedDrawing builds a drawing
 * with two zones and keeps it together with its Zoning. Each test runs PreExport, ZoneProcess and
 * SectorProcess in that order on one open transaction. After each step it reads layer states and
 * per-viewport freezes. Layer finds a layer either by name or by the handle a Zone stores, and
 * Texts lists the MText contents on a layer in model space.
 */
using Autodesk.AutoCAD.DatabaseServices;
using BELNOVIK.Switch.Utils.Extensions;
using ZENVERO.Acad.Utils;
using ZENVERO.Acad.Utils.Export;
using ZENVERO.Models.Models;

namespace ElneRio.Tests.AcadUtils;

// The layer states ZoningService.ExportSub sets through its export strategy before each plot: PreExport,
// then ZoneProcess per zone layout and SectorProcess for the sector layout, in the export transaction.
public class ExportTests
{
    private sealed class ZonedDrawing
    {
        public Database Database { get; }
        public Zoning Zoning { get; } = new();
        /// <summary>
        /// Only the first zone's viewport is kept, because ??= assigns it on the first loop pass
        /// only. Viewport assertions are therefore about zone Hall A.
        /// </summary>
        public Viewport ViewportA { get; private set; }

        // Two zones as ZoneService draws them: label on ZONING, work hatch layer on, outline hatch
        // layer off, a zone layout viewport; the sector layer not plotted; an XREF layer that is off.
        public ZonedDrawing(Database db, Transaction transaction)
        {
            Database = db;
            LayerUtils.CreateLayer(db, transaction, "ZENVERO-Sector", isPlottable: false);
            LayerUtils.CreateLayer(db, transaction, "XREF", isOff: true);
            foreach (var name in new[] { "Hall A", "Kitchen" })
            {
                var zone = new Zone { Name = name };
                zone.TextId = Drawing.AddMText(db, transaction, "ZONING", name, 0, 0).Handle.Value;
                // Each layer name embeds the cleaned zone name and the zone's Id. The zone keeps
                // only the layer's handle, which Layer(transaction, long) turns back into a
                // record.
                zone.WorkHatchLayerId = LayerUtils.CreateLayer(db, transaction, $"ZENVERO-WorkH-Zone-{name.CleanFileNameAndAccents()}-{zone.Id}", false, true).Handle.Value;
                zone.OutlineHatchLayerId = LayerUtils.CreateLayer(db, transaction, $"ZENVERO-OutH-Zone-{name.CleanFileNameAndAccents()}-{zone.Id}", true, true).Handle.Value;
                var blockTable = (BlockTable)transaction.GetObject(db.BlockTableId, OpenMode.ForRead);
                var paperSpace = (BlockTableRecord)transaction.GetObject(blockTable[BlockTableRecord.PaperSpace], OpenMode.ForWrite);
                var viewport = new Viewport { Width = 290, Height = 125 };
                // AppendEntity returns the new viewport's ObjectId. Its handle is stored on the
                // zone, and the test later checks that viewport's freezes after ZoneProcess.
                zone.ViewportLayoutId = paperSpace.AppendEntity(viewport).Handle.Value;
                transaction.AddNewlyCreatedDBObject(viewport, true);
                ViewportA ??= viewport;
                Zoning.Zones.Add(zone);
            }
        }

        public LayerTableRecord Layer(Transaction transaction, string name) =>
            (LayerTableRecord)transaction.GetObject(((LayerTable)transaction.GetObject(Database.LayerTableId, OpenMode.ForRead))[name], OpenMode.ForRead);

        /// <summary>
        /// GetObjectId maps a stored handle back to the ObjectId of this database.
        /// </summary>
        public LayerTableRecord Layer(Transaction transaction, long handle) =>
            (LayerTableRecord)transaction.GetObject(Database.GetObjectId(handle), OpenMode.ForRead);

        /// <summary>
        /// The tuple reads positively: On is !IsOff and Thawed is !IsFrozen, so (true, true, true)
        /// means shown, plotted and thawed.
        /// </summary>
        public static (bool On, bool Plottable, bool Thawed) State(LayerTableRecord layer) => (!layer.IsOff, layer.IsPlottable, !layer.IsFrozen);

        /// <summary>
        /// Only MText entities in model space are listed, in model-space order. The ZONING labels
        /// added by the constructor are among them.
        /// </summary>
        public List<string> Texts(Transaction transaction, string layer) =>
            ((BlockTableRecord)transaction.GetObject(SymbolUtilityServices.GetBlockModelSpaceId(Database), OpenMode.ForRead)).Cast<ObjectId>()
                .Select(id => transaction.GetObject(id, OpenMode.ForRead)).OfType<MText>().Where(t => t.Layer == layer).Select(t => t.Contents).ToList();
    }

    [Fact]
    public void DefaultExport_shows_the_outline_hatches_on_zone_layouts_and_the_work_hatches_on_the_sector_layout()
    {
        var database = new Database(false, true);
        using var transaction = database.TransactionManager.StartTransaction();
        var drawing = new ZonedDrawing(database, transaction);
        var (a, b) = (drawing.Zoning.Zones[0], drawing.Zoning.Zones[1]);
        IExport export = new DefaultExport(database, transaction, drawing.Zoning);

        // PreExport turns the sector layer fully on and puts a copy of each ZONING label on it,
        // while the labels also stay on ZONING. XREF stays off but is plottable and thawed.
        Assert.True(export.PreExport());
        Assert.Equal((true, true, true), ZonedDrawing.State(drawing.Layer(transaction, "ZENVERO-Sector")));
        Assert.Equal((true, true, true), ZonedDrawing.State(drawing.Layer(transaction, a.OutlineHatchLayerId)));
        Assert.Equal((false, true, true), ZonedDrawing.State(drawing.Layer(transaction, "XREF")));
        Assert.Equal(new[] { "Hall A", "Kitchen" }, drawing.Texts(transaction, "ZENVERO-Sector"));
        Assert.Equal(new[] { "Hall A", "Kitchen" }, drawing.Texts(transaction, "ZONING"));

        // ZoneProcess for zone A alone switches every zone's layers, not just A's. Each work hatch
        // layer ends off, unplotted and frozen, and each outline layer ends fully on.
        Assert.True(export.ZoneProcess(a));
        foreach (var zone in new[] { a, b })
        {
            Assert.Equal((false, false, false), ZonedDrawing.State(drawing.Layer(transaction, zone.WorkHatchLayerId)));
            Assert.Equal((true, true, true), ZonedDrawing.State(drawing.Layer(transaction, zone.OutlineHatchLayerId)));
        }
        // Zone A's layout shows only its own outline hatch among the plug-in's layers.
        Assert.True(drawing.ViewportA.IsLayerFrozenInViewport(drawing.Layer(transaction, "ZENVERO-Sector").ObjectId));
        Assert.True(drawing.ViewportA.IsLayerFrozenInViewport(drawing.Layer(transaction, "ZONING").ObjectId));
        Assert.True(drawing.ViewportA.IsLayerFrozenInViewport(drawing.Layer(transaction, b.OutlineHatchLayerId).ObjectId));
        Assert.False(drawing.ViewportA.IsLayerFrozenInViewport(drawing.Layer(transaction, a.OutlineHatchLayerId).ObjectId));
        // XREF is not frozen in A's viewport, so layers the drawing already had keep their global
        // state there.
        Assert.False(drawing.ViewportA.IsLayerFrozenInViewport(drawing.Layer(transaction, "XREF").ObjectId));

        // SectorProcess reverses the two hatch sets. Work layers are fully on again, and outline
        // layers end off, unplotted and frozen.
        export.SectorProcess(drawing.Zoning.Sector);
        foreach (var zone in new[] { a, b })
        {
            Assert.Equal((true, true, true), ZonedDrawing.State(drawing.Layer(transaction, zone.WorkHatchLayerId)));
            Assert.Equal((false, false, false), ZonedDrawing.State(drawing.Layer(transaction, zone.OutlineHatchLayerId)));
        }
    }

    [Fact]
    public void RawExport_hides_the_plug_in_layers_and_leaves_them_for_zone_and_sector_layouts()
    {
        var database = new Database(false, true);
        using var transaction = database.TransactionManager.StartTransaction();
        var drawing = new ZonedDrawing(database, transaction);
        var zone = drawing.Zoning.Zones[0];
        IExport export = new RawExport(database, transaction, drawing.Zoning);

        // RawExport's PreExport turns the sector layer and both hatch layers off and unplotted but
        // leaves them thawed. It keeps ZONING fully on and copies no label to the sector layer.
        Assert.True(export.PreExport());
        var pluginLayers = new[] { drawing.Layer(transaction, "ZENVERO-Sector"), drawing.Layer(transaction, zone.WorkHatchLayerId), drawing.Layer(transaction, zone.OutlineHatchLayerId) };
        Assert.All(pluginLayers, layer => Assert.Equal((false, false, true), ZonedDrawing.State(layer)));
        Assert.Equal((true, true, true), ZonedDrawing.State(drawing.Layer(transaction, "ZONING")));
        Assert.Empty(drawing.Texts(transaction, "ZENVERO-Sector"));

        Assert.True(export.ZoneProcess(zone));
        export.SectorProcess(drawing.Zoning.Sector);
        // ZoneProcess and SectorProcess leave these states unchanged. They also do not freeze the
        // sector layer in zone A's viewport.
        Assert.All(pluginLayers, layer => Assert.Equal((false, false, true), ZonedDrawing.State(layer)));
        Assert.False(drawing.ViewportA.IsLayerFrozenInViewport(pluginLayers[0].ObjectId));
    }
}
