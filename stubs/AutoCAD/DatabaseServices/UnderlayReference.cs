// Part of the AutoCAD stand-in (stubs/AutoCAD): stands in for AutoCAD's .NET API, written from the project's callers.
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.DatabaseServices
{
    /// <summary>An underlay placed at Position (its lower-left corner) with a rotation, scale and size.</summary>
    public class UnderlayReference : Entity
    {
        public ObjectId DefinitionId { get; set; }
        public Point3d Position { get; set; }
        public double Rotation { get; set; }
        public Scale3d ScaleFactors { get; set; } = new Scale3d(1);
        public Vector3d Normal { get; set; } = Vector3d.ZAxis;
        public double Width { get; set; } = 297;
        public double Height { get; set; } = 210;
        public bool IsOn { get; set; } = true;

        internal override IEnumerable<Point3d> ExtentPoints() =>
            TextBox.Corners(Position + new Vector3d(0, 0, 0), Width * ScaleFactors.X, -Height * ScaleFactors.Y, Rotation, Normal);

        public override void TransformBy(Matrix3d m)
        {
            var cs = new Plane(Point3d.Origin, Normal).GetCoordinateSystem();
            var dir = (cs.Xaxis * Math.Cos(Rotation) + cs.Yaxis * Math.Sin(Rotation)).TransformBy(m);
            Position = Position.TransformBy(m);
            Normal = Normal.TransformBy(m).GetNormal();
            Rotation = dir.AngleOnPlane(new Plane(Point3d.Origin, Normal));
            ScaleFactors = ScaleFactors * dir.Length;
        }
    }
}
