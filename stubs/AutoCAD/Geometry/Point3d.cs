// Part of the AutoCAD stand-in (stubs/AutoCAD): stands in for AutoCAD's .NET API, written from the project's callers.
namespace Autodesk.AutoCAD.Geometry
{
    public struct Point3d : IEquatable<Point3d>
    {
        public Point3d(double x, double y, double z) { X = x; Y = y; Z = z; }
        public Point3d(double[] xyz) : this(xyz[0], xyz[1], xyz.Length > 2 ? xyz[2] : 0) { }
        public double X { get; }
        public double Y { get; }
        public double Z { get; }
        public static Point3d Origin => new Point3d(0, 0, 0);
        public Point3d TransformBy(Matrix3d m) => m.Apply(this);
        /// <summary>Coordinates of the point's projection in the plane's own axes (inverse of Plane.EvaluatePoint).</summary>
        public Point2d Convert2d(Plane plane)
        {
            var d = this - plane.Origin;
            var cs = plane.GetCoordinateSystem();
            return new Point2d(d.DotProduct(cs.Xaxis), d.DotProduct(cs.Yaxis));
        }
        public Point2d Convert2d() => new Point2d(X, Y);
        public double DistanceTo(Point3d p) => (p - this).Length;
        public bool IsEqualTo(Point3d p) => DistanceTo(p) <= Tolerance.Global.EqualPoint;
        public bool IsEqualTo(Point3d p, Tolerance t) => DistanceTo(p) <= t.EqualPoint;
        public Vector3d GetVectorTo(Point3d p) => p - this;
        public Vector3d GetAsVector() => new Vector3d(X, Y, Z);
        public double[] ToArray() => new[] { X, Y, Z };
        public Point3d Add(Vector3d v) => this + v;
        public static Vector3d operator -(Point3d a, Point3d b) => new Vector3d(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
        public static Point3d operator +(Point3d a, Vector3d v) => new Point3d(a.X + v.X, a.Y + v.Y, a.Z + v.Z);
        public static Point3d operator -(Point3d a, Vector3d v) => new Point3d(a.X - v.X, a.Y - v.Y, a.Z - v.Z);
        public static bool operator ==(Point3d a, Point3d b) => a.IsEqualTo(b);
        public static bool operator !=(Point3d a, Point3d b) => !a.IsEqualTo(b);
        public bool Equals(Point3d p) => X == p.X && Y == p.Y && Z == p.Z;
        public override bool Equals(object obj) => obj is Point3d p && Equals(p);
        public override int GetHashCode() => HashCode.Combine(X, Y, Z);
        public override string ToString() => FormattableString.Invariant($"({X},{Y},{Z})");
    }
}
