// Part of the AutoCAD stand-in (stubs/AutoCAD): stands in for AutoCAD's .NET API, written from the project's callers.
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.DatabaseServices
{
    /// <summary>An image placed by its orientation (origin = lower-left corner, axes = the image's width and height vectors).</summary>
    public class RasterImage : Entity
    {
        private static bool reactorsEnabled = true;
        public ObjectId ImageDefId { get; set; }
        public bool ShowImage { get; set; } = true;
        public ImageDisplayOptions DisplayOptions { get; set; } = ImageDisplayOptions.Show;
        public CoordinateSystem3d Orientation { get; set; } = new CoordinateSystem3d(Point3d.Origin, Vector3d.XAxis, Vector3d.YAxis);
        public bool ImageTransparency { get; set; }
        public double Width => Orientation.Xaxis.Length;
        public double Height => Orientation.Yaxis.Length;
        public Point3d Position => Orientation.Origin;
        public double Rotation
        {
            get => Orientation.Xaxis.AngleOnPlane(new Plane(Point3d.Origin, Orientation.Zaxis));
            set
            {
                var o = Orientation;
                var r = Matrix3d.Rotation(value - Rotation, o.Zaxis, o.Origin);
                Orientation = new CoordinateSystem3d(o.Origin, o.Xaxis.TransformBy(r), o.Yaxis.TransformBy(r));
            }
        }

        public static void EnableReactors(bool enable) => reactorsEnabled = enable;

        public void AssociateRasterDef(RasterImageDef imageDef)
        {
            ImageDefId = imageDef.ObjectId;
            if (reactorsEnabled && database != null) imageDef.AddPersistentReactor(ObjectId);
        }

        internal override void OnAdded(Database db)
        {
            base.OnAdded(db);
            if (reactorsEnabled && db.Find(ImageDefId.Handle.Value) is RasterImageDef def && ImageDefId.Database == db) def.AddPersistentReactor(ObjectId);
        }

        internal override IEnumerable<Point3d> ExtentPoints()
        {
            var o = Orientation;
            return new[] { o.Origin, o.Origin + o.Xaxis, o.Origin + o.Yaxis, o.Origin + o.Xaxis + o.Yaxis };
        }

        public override void TransformBy(Matrix3d m)
        {
            var o = Orientation;
            Orientation = new CoordinateSystem3d(o.Origin.TransformBy(m), o.Xaxis.TransformBy(m), o.Yaxis.TransformBy(m));
        }
    }
}
