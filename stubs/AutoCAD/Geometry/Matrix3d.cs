// Part of the AutoCAD stand-in (stubs/AutoCAD): stands in for AutoCAD's .NET API, written from the project's callers.
namespace Autodesk.AutoCAD.Geometry
{
    /// <summary>4x4 affine matrix, row-major, acting on column vectors.</summary>
    public struct Matrix3d : IEquatable<Matrix3d>
    {
        private readonly double[] m;

        public Matrix3d(double[] values)
        {
            if (values.Length != 16) throw new ArgumentException("16 values expected");
            m = (double[])values.Clone();
        }

        private double[] M => m ?? IdentityValues;
        private static readonly double[] IdentityValues = { 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1 };

        public double this[int row, int column] => M[row * 4 + column];
        public static Matrix3d Identity => new Matrix3d(IdentityValues);
        public bool IsIdentity => Equals(Identity);

        public static Matrix3d Displacement(Vector3d v) => new Matrix3d(new double[] { 1, 0, 0, v.X, 0, 1, 0, v.Y, 0, 0, 1, v.Z, 0, 0, 0, 1 });

        public static Matrix3d Scaling(double f, Point3d center) =>
            new Matrix3d(new double[] { f, 0, 0, (1 - f) * center.X, 0, f, 0, (1 - f) * center.Y, 0, 0, f, (1 - f) * center.Z, 0, 0, 0, 1 });

        public static Matrix3d Rotation(double angle, Vector3d axis, Point3d center)
        {
            var u = axis.GetNormal();
            double c = Math.Cos(angle), s = Math.Sin(angle), t = 1 - c, x = u.X, y = u.Y, z = u.Z;
            var r = new Matrix3d(new double[]
            {
                t * x * x + c, t * x * y - s * z, t * x * z + s * y, 0,
                t * x * y + s * z, t * y * y + c, t * y * z - s * x, 0,
                t * x * z - s * y, t * y * z + s * x, t * z * z + c, 0,
                0, 0, 0, 1
            });
            return Displacement(center.GetAsVector()) * r * Displacement(center.GetAsVector().Negate());
        }

        public static Matrix3d Mirroring(Plane plane)
        {
            var n = plane.Normal;
            var r = new Matrix3d(new double[]
            {
                1 - 2 * n.X * n.X, -2 * n.X * n.Y, -2 * n.X * n.Z, 0,
                -2 * n.X * n.Y, 1 - 2 * n.Y * n.Y, -2 * n.Y * n.Z, 0,
                -2 * n.X * n.Z, -2 * n.Y * n.Z, 1 - 2 * n.Z * n.Z, 0,
                0, 0, 0, 1
            });
            var o = plane.Origin.GetAsVector();
            return Displacement(o) * r * Displacement(o.Negate());
        }

        /// <summary>Matrix whose columns are the given axes and origin: maps coordinates in that system to world.</summary>
        private static Matrix3d FromAxes(Point3d o, Vector3d x, Vector3d y, Vector3d z) =>
            new Matrix3d(new double[] { x.X, y.X, z.X, o.X, x.Y, y.Y, z.Y, o.Y, x.Z, y.Z, z.Z, o.Z, 0, 0, 0, 1 });

        public static Matrix3d PlaneToWorld(Plane plane)
        {
            var cs = plane.GetCoordinateSystem();
            return FromAxes(cs.Origin, cs.Xaxis, cs.Yaxis, plane.Normal);
        }
        public static Matrix3d PlaneToWorld(Vector3d normal) => PlaneToWorld(new Plane(Point3d.Origin, normal));
        public static Matrix3d WorldToPlane(Plane plane) => PlaneToWorld(plane).Inverse();
        public static Matrix3d WorldToPlane(Vector3d normal) => PlaneToWorld(normal).Inverse();

        public static Matrix3d AlignCoordinateSystem(Point3d fromOrigin, Vector3d fromXAxis, Vector3d fromYAxis, Vector3d fromZAxis,
            Point3d toOrigin, Vector3d toXAxis, Vector3d toYAxis, Vector3d toZAxis) =>
            FromAxes(toOrigin, toXAxis, toYAxis, toZAxis) * FromAxes(fromOrigin, fromXAxis, fromYAxis, fromZAxis).Inverse();

        public CoordinateSystem3d CoordinateSystem3d =>
            new CoordinateSystem3d(new Point3d(M[3], M[7], M[11]), new Vector3d(M[0], M[4], M[8]), new Vector3d(M[1], M[5], M[9]));

        public Vector3d Translation => new Vector3d(M[3], M[7], M[11]);

        public double GetScale() => new Vector3d(M[0], M[4], M[8]).Length;

        public static Matrix3d operator *(Matrix3d a, Matrix3d b)
        {
            var r = new double[16];
            double[] x = a.M, y = b.M;
            for (int i = 0; i < 4; i++)
                for (int j = 0; j < 4; j++)
                {
                    double s = 0;
                    for (int k = 0; k < 4; k++) s += x[i * 4 + k] * y[k * 4 + j];
                    r[i * 4 + j] = s;
                }
            return new Matrix3d(r);
        }

        public Matrix3d PreMultiplyBy(Matrix3d left) => left * this;
        public Matrix3d PostMultiplyBy(Matrix3d right) => this * right;

        public Matrix3d Inverse()
        {
            // Gauss-Jordan elimination with partial pivoting.
            var a = (double[])M.Clone();
            var inv = (double[])IdentityValues.Clone();
            for (int c = 0; c < 4; c++)
            {
                int p = c;
                for (int r = c + 1; r < 4; r++) if (Math.Abs(a[r * 4 + c]) > Math.Abs(a[p * 4 + c])) p = r;
                if (Math.Abs(a[p * 4 + c]) < 1e-300) throw new Autodesk.AutoCAD.Runtime.Exception(Autodesk.AutoCAD.Runtime.ErrorStatus.NotApplicable, "Singular matrix");
                if (p != c)
                    for (int k = 0; k < 4; k++)
                    {
                        (a[c * 4 + k], a[p * 4 + k]) = (a[p * 4 + k], a[c * 4 + k]);
                        (inv[c * 4 + k], inv[p * 4 + k]) = (inv[p * 4 + k], inv[c * 4 + k]);
                    }
                double d = a[c * 4 + c];
                for (int k = 0; k < 4; k++) { a[c * 4 + k] /= d; inv[c * 4 + k] /= d; }
                for (int r = 0; r < 4; r++)
                {
                    if (r == c) continue;
                    double f = a[r * 4 + c];
                    if (f == 0) continue;
                    for (int k = 0; k < 4; k++) { a[r * 4 + k] -= f * a[c * 4 + k]; inv[r * 4 + k] -= f * inv[c * 4 + k]; }
                }
            }
            return new Matrix3d(inv);
        }

        internal Point3d Apply(Point3d p)
        {
            var a = M;
            return new Point3d(a[0] * p.X + a[1] * p.Y + a[2] * p.Z + a[3],
                a[4] * p.X + a[5] * p.Y + a[6] * p.Z + a[7],
                a[8] * p.X + a[9] * p.Y + a[10] * p.Z + a[11]);
        }

        internal Vector3d Apply(Vector3d v)
        {
            var a = M;
            return new Vector3d(a[0] * v.X + a[1] * v.Y + a[2] * v.Z, a[4] * v.X + a[5] * v.Y + a[6] * v.Z, a[8] * v.X + a[9] * v.Y + a[10] * v.Z);
        }

        public double[] ToArray() => (double[])M.Clone();
        public bool Equals(Matrix3d o) => M.AsSpan().SequenceEqual(o.M);
        public override bool Equals(object obj) => obj is Matrix3d o && Equals(o);
        public override int GetHashCode() => HashCode.Combine(M[0], M[3], M[5], M[7], M[10], M[11]);
        public static bool operator ==(Matrix3d a, Matrix3d b) => a.Equals(b);
        public static bool operator !=(Matrix3d a, Matrix3d b) => !a.Equals(b);
    }
}
