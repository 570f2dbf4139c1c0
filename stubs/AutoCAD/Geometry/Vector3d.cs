// Part of the AutoCAD stand-in (stubs/AutoCAD): stands in for AutoCAD's .NET API, written from the project's callers.
namespace Autodesk.AutoCAD.Geometry
{
    public struct Vector3d : IEquatable<Vector3d>
    {
        public Vector3d(double x, double y, double z) { X = x; Y = y; Z = z; }
        public Vector3d(double[] xyz) : this(xyz[0], xyz[1], xyz[2]) { }
        public double X { get; }
        public double Y { get; }
        public double Z { get; }
        public static Vector3d XAxis => new Vector3d(1, 0, 0);
        public static Vector3d YAxis => new Vector3d(0, 1, 0);
        public static Vector3d ZAxis => new Vector3d(0, 0, 1);
        public double Length => Math.Sqrt(X * X + Y * Y + Z * Z);
        public bool IsZeroLength() => Length <= Tolerance.Global.EqualVector;
        public Vector3d GetNormal() { var l = Length; return l == 0 ? this : this / l; }
        public Vector3d Negate() => new Vector3d(-X, -Y, -Z);
        public double DotProduct(Vector3d v) => X * v.X + Y * v.Y + Z * v.Z;
        public Vector3d CrossProduct(Vector3d v) => new Vector3d(Y * v.Z - Z * v.Y, Z * v.X - X * v.Z, X * v.Y - Y * v.X);
        /// <summary>A perpendicular vector: for a vector in the XY plane, the vector turned a quarter turn counter-clockwise.</summary>
        public Vector3d GetPerpendicularVector()
        {
            var n = GetNormal();
            if (Math.Abs(n.X) < 1.0 / 64 && Math.Abs(n.Y) < 1.0 / 64) return YAxis.CrossProduct(this);
            return ZAxis.CrossProduct(this);
        }
        public bool IsParallelTo(Vector3d v) => IsParallelTo(v, Tolerance.Global);
        public bool IsParallelTo(Vector3d v, Tolerance t)
        {
            double l1 = Length, l2 = v.Length;
            if (l1 <= t.EqualVector || l2 <= t.EqualVector) return false;
            return CrossProduct(v).Length / (l1 * l2) <= Math.Max(t.EqualVector, 1e-10);
        }
        public bool IsPerpendicularTo(Vector3d v) => Math.Abs(GetNormal().DotProduct(v.GetNormal())) <= 1e-10;
        public bool IsEqualTo(Vector3d v) => (this - v).Length <= Tolerance.Global.EqualVector;
        public double GetAngleTo(Vector3d v) => Math.Acos(Math.Max(-1, Math.Min(1, DotProduct(v) / (Length * v.Length))));
        /// <summary>Counter-clockwise angle in [0, 2π) of the vector's projection on the plane, from the plane's X axis.</summary>
        public double AngleOnPlane(Plane plane)
        {
            var cs = plane.GetCoordinateSystem();
            var a = Math.Atan2(DotProduct(cs.Yaxis), DotProduct(cs.Xaxis));
            return a < 0 ? a + 2 * Math.PI : a;
        }
        public Vector3d TransformBy(Matrix3d m) => m.Apply(this);
        public double[] ToArray() => new[] { X, Y, Z };
        public Vector2d Convert2d() => new Vector2d(X, Y);
        public static Vector3d operator *(Vector3d v, double d) => new Vector3d(v.X * d, v.Y * d, v.Z * d);
        public static Vector3d operator *(double d, Vector3d v) => v * d;
        public static Vector3d operator /(Vector3d v, double d) => new Vector3d(v.X / d, v.Y / d, v.Z / d);
        public static Vector3d operator +(Vector3d a, Vector3d b) => new Vector3d(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
        public static Vector3d operator -(Vector3d a, Vector3d b) => new Vector3d(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
        public static Vector3d operator -(Vector3d v) => v.Negate();
        public static bool operator ==(Vector3d a, Vector3d b) => a.IsEqualTo(b);
        public static bool operator !=(Vector3d a, Vector3d b) => !a.IsEqualTo(b);
        public bool Equals(Vector3d v) => X == v.X && Y == v.Y && Z == v.Z;
        public override bool Equals(object obj) => obj is Vector3d v && Equals(v);
        public override int GetHashCode() => HashCode.Combine(X, Y, Z);
        public override string ToString() => FormattableString.Invariant($"({X},{Y},{Z})");
    }
}
