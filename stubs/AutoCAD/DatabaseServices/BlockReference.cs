// Part of the AutoCAD stand-in (stubs/AutoCAD): stands in for AutoCAD's .NET API, written from the project's callers.
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.DatabaseServices
{
    /// <summary>An insert of a block at a position, rotation and scale, with its attributes and dynamic properties.</summary>
    public class BlockReference : Entity
    {
        internal List<ObjectId> attributeIds = new();
        internal List<DynamicBlockReferenceProperty> dynamicProperties = new();

        public BlockReference(Point3d position, ObjectId blockTableRecord)
        {
            Position = position; BlockTableRecord = blockTableRecord;
            if (blockTableRecord.Database?.Find(blockTableRecord.Handle.Value) is BlockTableRecord { dynamicProperties: { } definitions })
                dynamicProperties = definitions.Select(p => new DynamicBlockReferenceProperty(p.PropertyName, p.Value, p.ReadOnly)).ToList();
        }

        public Point3d Position { get; set; }
        public double Rotation { get; set; }
        public Scale3d ScaleFactors { get; set; } = new Scale3d(1);
        public Vector3d Normal { get; set; } = Vector3d.ZAxis;
        public ObjectId BlockTableRecord { get; set; }
        /// <summary>
        /// This stub makes no anonymous copies when dynamic properties change, so this is always
        /// the block the reference points at. In AutoCAD, BlockTableRecord can then be an anonymous
        /// block while this gives the dynamic block definition.
        /// </summary>
        public ObjectId DynamicBlockTableRecord => BlockTableRecord;
        /// <summary>
        /// Always ObjectId.Null in this stub, where AutoCAD gives the anonymous block behind a
        /// changed dynamic reference.
        /// </summary>
        public ObjectId AnonymousBlockTableRecord => ObjectId.Null;
        public string Name => (BlockTableRecord.Database?.Find(BlockTableRecord.Handle.Value) as BlockTableRecord)?.Name ?? "";
        public bool IsDynamicBlock => dynamicProperties.Count > 0;
        public AttributeCollection AttributeCollection => new AttributeCollection(this);
        public DynamicBlockReferencePropertyCollection DynamicBlockReferencePropertyCollection => new DynamicBlockReferencePropertyCollection(dynamicProperties);

        public Matrix3d BlockTransform
        {
            get
            {
                var s = ScaleFactors;
                var origin = (BlockTableRecord.Database?.Find(BlockTableRecord.Handle.Value) as BlockTableRecord)?.Origin ?? Point3d.Origin;
                var scale = new Matrix3d(new double[] { s.X, 0, 0, 0, 0, s.Y, 0, 0, 0, 0, s.Z, 0, 0, 0, 0, 1 });
                return Matrix3d.Displacement(Position.GetAsVector()) * Matrix3d.PlaneToWorld(Normal) * Matrix3d.Rotation(Rotation, Vector3d.ZAxis, Point3d.Origin) * scale * Matrix3d.Displacement(origin.GetAsVector().Negate());
            }
        }

        private IEnumerable<Entity> BlockEntities() => (BlockTableRecord.Database?.Find(BlockTableRecord.Handle.Value) as BlockTableRecord)?.Entities() ?? Enumerable.Empty<Entity>();

        internal override IEnumerable<Point3d> ExtentPoints()
        {
            var m = BlockTransform;
            var pts = new List<Point3d>();
            foreach (var e in BlockEntities().Where(e => e is not AttributeDefinition))
            {
                var b = e.Bounds;
                if (b == null) continue;
                var ext = b.Value; ext.TransformBy(m);
                pts.Add(ext.MinPoint); pts.Add(ext.MaxPoint);
            }
            foreach (var id in attributeIds) if (database?.Find(id.Handle.Value) is Entity a && !a.erased && a.Bounds is { } ab) { pts.Add(ab.MinPoint); pts.Add(ab.MaxPoint); }
            return pts;
        }

        public override void TransformBy(Matrix3d m)
        {
            var x = Matrix3d.Rotation(Rotation, Normal, Point3d.Origin) * Matrix3d.PlaneToWorld(Normal);
            var xAxis = Plane.ArbitraryXAxis(Normal).TransformBy(Matrix3d.Rotation(Rotation, Normal, Point3d.Origin)).TransformBy(m);
            var f = xAxis.Length;
            Position = Position.TransformBy(m);
            Normal = Normal.TransformBy(m).GetNormal();
            Rotation = xAxis.AngleOnPlane(new Plane(Point3d.Origin, Normal));
            ScaleFactors = ScaleFactors * f;
            foreach (var id in attributeIds) if (database?.Find(id.Handle.Value) is Entity a) a.TransformBy(m);
        }

        /// <summary>
        /// Leaves out the block's attribute definitions, which AutoCAD's Explode returns among the
        /// exploded entities.
        /// </summary>
        public override void Explode(DBObjectCollection entitySet)
        {
            var m = BlockTransform;
            foreach (var e in BlockEntities().Where(e => e is not AttributeDefinition))
            {
                var c = (Entity)e.Clone();
                c.TransformBy(m);
                entitySet.Add(c);
            }
        }

        internal void AddAttribute(ObjectId id) => attributeIds.Add(id);
    }
}
