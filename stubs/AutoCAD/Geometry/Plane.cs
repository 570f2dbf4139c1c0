// Part of the AutoCAD stand-in (stubs/AutoCAD): stands in for AutoCAD's .NET API, written from the project's callers.
namespace Autodesk.AutoCAD.Geometry
{
    public class Plane
    {
        public Plane() : this(Point3d.Origin, Vector3d.ZAxis) { }
        public Plane(Point3d origin, Vector3d normal) { Origin = origin; Normal = normal.GetNormal(); }
        public Point3d Origin { get; }
        public Vector3d Normal { get; }
        /// <summary>The plane's axes: X from AutoCAD's arbitrary-axis rule, Y = Normal × X.</summary>
        public CoordinateSystem3d GetCoordinateSystem()
        {
            var x = ArbitraryXAxis(Normal);
            return new CoordinateSystem3d(Origin, x, Normal.CrossProduct(x));
        }
        public Point3d EvaluatePoint(Point2d p)
        {
            var cs = GetCoordinateSystem();
            return Origin + cs.Xaxis * p.X + cs.Yaxis * p.Y;
        }
        public double DistanceTo(Point3d p) => Math.Abs((p - Origin).DotProduct(Normal));

        /// <summary>Arbitrary-axis algorithm: the X axis of the object coordinate system of a normal.</summary>
        internal static Vector3d ArbitraryXAxis(Vector3d normal)
        {
            var n = normal.GetNormal();
            var x = Math.Abs(n.X) < 1.0 / 64 && Math.Abs(n.Y) < 1.0 / 64 ? Vector3d.YAxis.CrossProduct(n) : Vector3d.ZAxis.CrossProduct(n);
            return x.GetNormal();
        }
    }
}
