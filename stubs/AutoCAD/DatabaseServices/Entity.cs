// Part of the AutoCAD stand-in (stubs/AutoCAD): stands in for AutoCAD's .NET API, written from the project's callers.
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD.DatabaseServices
{
    /// <summary>Drawable object of a block. Its layer is kept by id; a name set before the entity joins a database is resolved when it does.</summary>
    public class Entity : DBObject
    {
        internal ObjectId layerId;
        internal string layerName;
        private Color color = Color.FromColorIndex(ColorMethod.ByLayer, 256);

        public string Layer
        {
            get => layerId.Database?.Find(layerId.Handle.Value) is LayerTableRecord r ? r.Name : layerName ?? "0";
            set
            {
                var db = database ?? layerId.Database;
                var table = db?.Raw<LayerTable>(db.LayerTableId);
                if (table != null && table.Has(value)) { layerId = table[value]; layerName = null; }
                else if (database != null) throw new Runtime.Exception(ErrorStatus.KeyNotFound, "No layer " + value);
                else { layerName = value; layerId = ObjectId.Null; }
            }
        }

        public ObjectId LayerId
        {
            get => layerId.IsNull && database != null && layerName != null ? database.Raw<LayerTable>(database.LayerTableId)[layerName] : layerId;
            set { layerId = value; layerName = null; }
        }

        public Color Color { get => color; set => color = value ?? Color.FromColorIndex(ColorMethod.ByLayer, 256); }
        public short ColorIndex { get => color.ColorIndex; set => color = Color.FromColorIndex(ColorMethod.ByAci, value); }
        public Transparency Transparency { get; set; } = new Transparency(TransparencyMethod.ByLayer);
        public LineWeight LineWeight { get; set; } = LineWeight.ByLayer;
        public string Linetype { get; set; } = "ByLayer";
        public bool Visible { get; set; } = true;
        public AnnotativeStates Annotative { get; set; } = AnnotativeStates.False;
        public ObjectId BlockId => ownerId;

        internal override void OnAdded(Database db)
        {
            if (layerId.Database != db)
            {
                var name = layerId.Database?.Find(layerId.Handle.Value) is LayerTableRecord r ? r.Name : layerName;
                var table = db.Raw<LayerTable>(db.LayerTableId);
                // A layer of another drawing comes along (as a clone does); a name set by hand must exist.
                if (name != null && !table.Has(name))
                {
                    if (layerName != null) throw new Runtime.Exception(ErrorStatus.KeyNotFound, "No layer " + name);
                    table.Add(new LayerTableRecord { Name = name });
                }
                layerId = name != null ? table[name] : db.Clayer;
                layerName = null;
            }
        }

        /// <summary>The points the entity's extents are taken from (none when it has no geometry).</summary>
        internal virtual IEnumerable<Point3d> ExtentPoints() => Enumerable.Empty<Point3d>();

        public Extents3d? Bounds => Extents3d.Of(ExtentPoints());
        public Extents3d GeometricExtents => Bounds ?? throw new Runtime.Exception(ErrorStatus.NotApplicable, "Invalid extents");

        public virtual void TransformBy(Matrix3d transform) => throw new Runtime.Exception(ErrorStatus.NotApplicable, GetType().Name + " cannot be transformed here.");

        public virtual Entity GetTransformedCopy(Matrix3d transform)
        {
            var e = (Entity)Clone();
            e.TransformBy(transform);
            return e;
        }

        public virtual void Explode(DBObjectCollection entitySet) => throw new Runtime.Exception(ErrorStatus.NotApplicable, GetType().Name + " cannot be exploded.");

        /// <summary>The curve pieces used for intersections (empty for entities without curves).</summary>
        internal virtual IList<CurvePiece> IntersectionPieces() => Array.Empty<CurvePiece>();

        public void IntersectWith(Entity entityPointer, Intersect intersectType, Point3dCollection points, IntPtr thisGraphicSystemMarker, IntPtr otherGraphicSystemMarker)
        {
            bool extThis = (intersectType == Intersect.ExtendThis || intersectType == Intersect.ExtendBoth) && this is Line;
            bool extOther = (intersectType == Intersect.ExtendArgument || intersectType == Intersect.ExtendBoth) && entityPointer is Line;
            var found = new List<Point3d>();
            foreach (var a in IntersectionPieces())
                foreach (var b in entityPointer.IntersectionPieces())
                    foreach (var (t, _) in a.Intersect(b, extThis, extOther))
                    {
                        var p = a.At(t);
                        if (!found.Any(q => q.DistanceTo(p) < 1e-9)) found.Add(p);
                    }
            foreach (var p in found) points.Add(p);
        }

        public void IntersectWith(Entity entityPointer, Intersect intersectType, Plane projectionPlane, Point3dCollection points, IntPtr thisGraphicSystemMarker, IntPtr otherGraphicSystemMarker) =>
            IntersectWith(entityPointer, intersectType, points, thisGraphicSystemMarker, otherGraphicSystemMarker);

        public void SetPropertiesFrom(Entity entity)
        {
            layerId = entity.layerId; layerName = entity.layerName; color = entity.color;
            Transparency = entity.Transparency; LineWeight = entity.LineWeight; Linetype = entity.Linetype; Visible = entity.Visible;
        }

        public void SetDatabaseDefaults() => SetDatabaseDefaults(database);
        public void SetDatabaseDefaults(Database db)
        {
            if (db == null) return;
            layerId = db.Clayer; layerName = null;
            color = Color.FromColorIndex(ColorMethod.ByLayer, 256);
            SetTextDefaults(db);
        }

        internal virtual void SetTextDefaults(Database db) { }

        public void RecordGraphicsModified(bool setModified) { }
        public void Draw() { }
    }
}
