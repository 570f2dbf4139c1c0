using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using ZENVERO.Acad.BusinessLogic.Services.Interfaces;
using ZENVERO.Acad.Utils;
using Drawing = ElneRio.Tests.AcadUtils.Drawing;

namespace ElneRio.Tests.AcadServices;

// The clean-up commands (FCCLEAN, FCHATCHCLEAN, FCLINEWEIGHTCLEAN, FCENTITIESDELETE, FCLAYOUTSDELETE,
// FCWIPEOUT, FCSCALE) as CleanCommands calls IDrawingCleanService on the active document's drawing.
[Collection(AcadDocuments.Name)]
public class DrawingCleanTests : AcadDocumentTest
{
    private IDrawingCleanService Cleaner => Service<IDrawingCleanService>();

    /// <summary>
    /// A layer is unlocked unless asked for. The locked ones show that a clean-up still reaches
    /// layers and entities the user locked.
    /// </summary>
    private static ObjectId Layer(Database database, Transaction transaction, string name, bool locked = false)
    {
        var id = LayerUtils.CreateLayer(database, transaction, name);
        ((LayerTableRecord)transaction.GetObject(id, OpenMode.ForWrite)).IsLocked = locked;
        return id;
    }

    /// <summary>
    /// The boundary must already be in the database. The hatch is appended and added to the
    /// transaction before Associative and AppendLoop, since an associative loop needs a hatch that
    /// is in the database.
    /// </summary>
    private static Hatch AddHatch(Database database, Transaction transaction, BlockTableRecord space, string pattern, Polyline boundary)
    {
        var hatch = new Hatch();
        hatch.SetHatchPattern(HatchPatternType.PreDefined, pattern);
        space.AppendEntity(hatch);
        transaction.AddNewlyCreatedDBObject(hatch, true);
        hatch.Associative = true;
        hatch.AppendLoop(HatchLoopTypes.Outermost, new ObjectIdCollection(new[] { boundary.ObjectId }));
        return hatch;
    }

    /// <summary>
    /// Opened for write so that entities can be appended to it.
    /// </summary>
    private static BlockTableRecord ModelSpace(Database database, Transaction transaction) =>
        (BlockTableRecord)transaction.GetObject(SymbolUtilityServices.GetBlockModelSpaceId(database), OpenMode.ForWrite);

    [Fact]
    public void FCCLEAN_purges_the_unused_layers_and_makes_the_entities_annotative()
    {
        ObjectId line = default, reference = default;
        Document = AcadDocuments.New((database, transaction) =>
        {
            var walls = Layer(database, transaction, "Walls");
            // Locked but with nothing on it, so the purge must remove it despite the lock.
            Layer(database, transaction, "Unused", locked: true);
            var old = Layer(database, transaction, "Old");
            var entity = new Line(Point3d.Origin, new Point3d(10, 0, 0)) { LayerId = walls };
            Drawing.Append(database, transaction, entity);
            line = entity.ObjectId;
            reference = AcadDocuments.AddBlock(database, transaction, "Door", new Circle(Point3d.Origin, Vector3d.ZAxis, 1)).ObjectId;
            // The user left an empty layer current.
            database.Clayer = old;
        });

        // AutoCAD never purges the current layer. The service has to make "0" current before "Old"
        // can go, and the asserts on Clayer and "Old" check both.
        Cleaner.ProcessClean(Document.Database);

        using var transaction = Document.Database.TransactionManager.StartTransaction();
        var layers = (LayerTable)transaction.GetObject(Document.Database.LayerTableId, OpenMode.ForRead);
        Assert.True(layers.Has("Walls"));
        // Layer 0 can never be purged, so it is always expected.
        Assert.True(layers.Has("0"));
        Assert.False(layers.Has("Unused"));
        Assert.False(layers.Has("Old"));
        Assert.Equal(layers["0"], Document.Database.Clayer);
        Assert.Equal(AnnotativeStates.True, ((Entity)transaction.GetObject(line, OpenMode.ForRead)).Annotative);
        // The block reference must be made annotative as well as the plain line.
        Assert.Equal(AnnotativeStates.True, ((Entity)transaction.GetObject(reference, OpenMode.ForRead)).Annotative);
    }

    [Fact]
    public void FCHATCHCLEAN_erases_solid_fills_in_model_space_and_in_blocks_and_keeps_the_rest()
    {
        ObjectId solidHatch = default, patternHatch = default, boundary = default, solid = default, trace = default, blockHatch = default, blockLine = default;
        Document = AcadDocuments.New((database, transaction) =>
        {
            var modelSpace = ModelSpace(database, transaction);
            var outline = Drawing.AddPolyline(database, transaction, "Floor", (0, 0), (10, 0), (10, 10), (0, 10));
            boundary = outline.ObjectId;
            solidHatch = AddHatch(database, transaction, modelSpace, "SOLID", outline).ObjectId;
            // It shares the outline with the solid hatch, so the boundary must survive even when a
            // hatch that uses it is erased.
            patternHatch = AddHatch(database, transaction, modelSpace, "ANSI31", outline).ObjectId;
            var solidEntity = new Solid();
            var traceEntity = new Trace();
            Drawing.Append(database, transaction, solidEntity);
            Drawing.Append(database, transaction, traceEntity);
            (solid, trace) = (solidEntity.ObjectId, traceEntity.ObjectId);

            var line = new Line(Point3d.Origin, new Point3d(1, 1, 0));
            var reference = AcadDocuments.AddBlock(database, transaction, "Furniture", line);
            var block = (BlockTableRecord)transaction.GetObject(reference.BlockTableRecord, OpenMode.ForWrite);
            var square = new Polyline();
            foreach (var (x, y) in new[] { (0, 0), (1, 0), (1, 1) }) square.AddVertexAt(square.NumberOfVertices, new Point2d(x, y), 0, 0, 0);
            // Closed, so that it can bound the hatch inside the block.
            square.Closed = true;
            block.AppendEntity(square);
            transaction.AddNewlyCreatedDBObject(square, true);
            blockHatch = AddHatch(database, transaction, block, "SOLID", square).ObjectId;
            blockLine = line.ObjectId;
        });

        Cleaner.ProcessHatchClean(Document.Database);

        // Solid and Trace count as solid fills too. The block's solid hatch is erased inside its
        // definition, not through the reference.
        Assert.All(new[] { solidHatch, solid, trace, blockHatch }, id => Assert.True(id.IsErased));
        Assert.All(new[] { patternHatch, boundary, blockLine }, id => Assert.False(id.IsErased));
    }

    [Fact]
    public void FCLINEWEIGHTCLEAN_sets_0_09_mm_on_entities_in_blocks_too_and_on_every_layer()
    {
        ObjectId line = default, circle = default;
        Document = AcadDocuments.New((database, transaction) =>
        {
            // Locked, and given its own weight, to show that both the layer and the entity on it
            // are rewritten despite the lock.
            var heavy = Layer(database, transaction, "Heavy", locked: true);
            ((LayerTableRecord)transaction.GetObject(heavy, OpenMode.ForWrite)).LineWeight = LineWeight.LineWeight200;
            var entity = new Line(Point3d.Origin, new Point3d(10, 0, 0)) { LayerId = heavy, LineWeight = LineWeight.LineWeight100 };
            Drawing.Append(database, transaction, entity);
            // It sits in a block definition, so model space alone would miss it.
            var inBlock = new Circle(Point3d.Origin, Vector3d.ZAxis, 1) { LineWeight = LineWeight.LineWeight050 };
            AcadDocuments.AddBlock(database, transaction, "Column", inBlock);
            (line, circle) = (entity.ObjectId, inBlock.ObjectId);
        });

        // As FCLINEWEIGHTCLEAN passes it.
        Cleaner.ProcessLineWeightCleanCommand(Document.Database, LineWeight.LineWeight009);

        Assert.Equal(LineWeight.LineWeight009, AcadDocuments.Read<Entity>(Document, line).LineWeight);
        Assert.Equal(LineWeight.LineWeight009, AcadDocuments.Read<Entity>(Document, circle).LineWeight);
        using var transaction = Document.Database.TransactionManager.StartTransaction();
        // Every layer, layer 0 included, must end at 0.09 mm.
        foreach (ObjectId id in (LayerTable)transaction.GetObject(Document.Database.LayerTableId, OpenMode.ForRead))
            Assert.Equal(LineWeight.LineWeight009, ((LayerTableRecord)transaction.GetObject(id, OpenMode.ForRead)).LineWeight);
    }

    [Fact]
    public void FCENTITIESDELETE_keeps_only_the_picked_entities()
    {
        var lines = new List<ObjectId>();
        Document = AcadDocuments.New((database, transaction) =>
        {
            for (int i = 0; i < 4; i++)
            {
                var line = new Line(new Point3d(0, i, 0), new Point3d(10, i, 0));
                Drawing.Append(database, transaction, line);
                lines.Add(line.ObjectId);
            }
        });
        Document.Editor.SetImpliedSelection(new[] { lines[1], lines[3] });

        // As FCENTITIESDELETE does with the pick set.
        var selection = Document.Editor.SelectImplied();
        Cleaner.ProcessRemoveEntities(Document.Database, selection.Value.GetObjectIds());

        Assert.Equal(new[] { true, false, true, false }, lines.Select(id => id.IsErased));
    }

    [Fact]
    public void FCLAYOUTSDELETE_leaves_Model_and_Layout1()
    {
        Document = AcadDocuments.New((database, transaction) => { });
        LayoutManager.Current.CreateLayout("Plan A");
        LayoutManager.Current.CreateLayout("Plan B");
        // The layout to delete is current, so the service must switch to Model before removing it.
        LayoutManager.Current.CurrentLayout = "Plan B";

        Cleaner.ProcessRemoveLayouts(Document.Database);

        using var transaction = Document.Database.TransactionManager.StartTransaction();
        var layouts = (DBDictionary)transaction.GetObject(Document.Database.LayoutDictionaryId, OpenMode.ForRead);
        // Sorted, so that the check does not depend on the order of the layout dictionary.
        Assert.Equal(new[] { "Layout1", "Model" }, layouts.Cast<DBDictionaryEntry>().Select(e => e.Key).OrderBy(k => k));
        Assert.Equal("Model", LayoutManager.Current.CurrentLayout);
    }

    [Fact]
    public void FCLAYOUTSDELETE_makes_Layout1_again_when_the_drawing_has_none()
    {
        Document = AcadDocuments.New((database, transaction) => { });
        // After the rename the drawing has no Layout1 left.
        LayoutManager.Current.RenameLayout("Layout1", "Sheet");

        Cleaner.ProcessRemoveLayouts(Document.Database);

        Assert.True(LayoutManager.Current.LayoutExists("Layout1"));
        Assert.False(LayoutManager.Current.LayoutExists("Sheet"));
    }

    [Fact]
    public void FCWIPEOUT_erases_the_wipeouts_in_model_space_and_in_blocks()
    {
        ObjectId wipeout = default, blockWipeout = default, line = default;
        Document = AcadDocuments.New((database, transaction) =>
        {
            var entity = new Wipeout();
            Drawing.Append(database, transaction, entity);
            var inBlock = new Wipeout();
            var blockLine = new Line(Point3d.Origin, new Point3d(1, 0, 0));
            AcadDocuments.AddBlock(database, transaction, "Tag", inBlock, blockLine);
            (wipeout, blockWipeout, line) = (entity.ObjectId, inBlock.ObjectId, blockLine.ObjectId);
        });

        Cleaner.ProcessWipeoutClean(Document.Database);

        // Wipeouts go both in model space and in the block. The line beside the block's wipeout
        // stays.
        Assert.Equal(new[] { true, true, false }, new[] { wipeout, blockWipeout, line }.Select(id => id.IsErased));
    }

    [Fact]
    public void FCSCALE_scales_by_the_typed_size_over_the_measured_one_and_sets_metres()
    {
        ObjectId line = default;
        Document = AcadDocuments.New((database, transaction) =>
        {
            var entity = new Line(new Point3d(1000, 0, 0), new Point3d(6000, 0, 0));
            Drawing.Append(database, transaction, entity);
            line = entity.ObjectId;
        });
        // The user types the real size (5 m), then picks the two ends of the line, 5000 units apart.
        Document.Editor.Input.Enqueue("5");
        Document.Editor.Input.Enqueue(new Point3d(1000, 0, 0));
        Document.Editor.Input.Enqueue(new Point3d(6000, 0, 0));

        // As FCSCALE reads them.
        var ratio = Document.GetSizeInputValue("Size").Value;
        var measure = EditorUtils.MeasureBeforeScale(Document.Database, Document.Editor, "Pick");
        // Ratio 5 over 5000 is 0.001, so the line from x 1000 to 6000 ends from 1 to 6. The
        // scaling is about the origin, not about a picked point.
        Cleaner.ProcessFScale(Document.Database, ratio / measure);

        var scaled = AcadDocuments.Read<Line>(Document, line);
        // Nine decimals allow for rounding in the scale.
        Assert.Equal(1, scaled.StartPoint.X, 9);
        Assert.Equal(6, scaled.EndPoint.X, 9);
        // Insunits is set to metres because the typed size is in metres.
        Assert.Equal(UnitsValue.Meters, Document.Database.Insunits);
    }
}
