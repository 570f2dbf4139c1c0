// Part of the AutoCAD stand-in (stubs/AutoCAD): stands in for AutoCAD's .NET API, written from the project's callers.
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.DatabaseServices
{
    /// <summary>
    /// One straight or circular piece of a curve in world coordinates, with the parameter range it covers.
    /// Parameters run linearly with length inside a piece.
    /// </summary>
    internal sealed class CurvePiece
    {
        public Point3d Start, End, Center;
        public bool IsArc;
        public double Radius, StartAngle, Sweep; // Sweep > 0 counter-clockwise about Normal
        public Vector3d Normal = Vector3d.ZAxis;
        public double P0, P1;

        public static CurvePiece Line(Point3d a, Point3d b, double p0, double p1) => new() { Start = a, End = b, P0 = p0, P1 = p1 };

        public static CurvePiece Arc(Point3d center, double radius, Vector3d normal, double startAngle, double sweep, double p0, double p1)
        {
            var c = new CurvePiece { IsArc = true, Center = center, Radius = radius, Normal = normal.GetNormal(), StartAngle = startAngle, Sweep = sweep, P0 = p0, P1 = p1 };
            c.Start = c.PointAtAngle(startAngle);
            c.End = c.PointAtAngle(startAngle + sweep);
            return c;
        }

        private CoordinateSystem3d Axes => new Plane(Center, Normal).GetCoordinateSystem();

        public Point3d PointAtAngle(double a)
        {
            var cs = Axes;
            return Center + cs.Xaxis * (Radius * Math.Cos(a)) + cs.Yaxis * (Radius * Math.Sin(a));
        }

        public double Length => IsArc ? Math.Abs(Sweep) * Radius : Start.DistanceTo(End);

        /// <summary>Point at a fraction (0..1) of the piece.</summary>
        public Point3d At(double t) => IsArc ? PointAtAngle(StartAngle + Sweep * t) : Start + (End - Start) * t;

        public Vector3d TangentAt(double t)
        {
            if (!IsArc) return (End - Start).GetNormal();
            var cs = Axes;
            var a = StartAngle + Sweep * t;
            var v = cs.Xaxis * -Math.Sin(a) + cs.Yaxis * Math.Cos(a);
            return Sweep < 0 ? v.Negate() : v;
        }

        /// <summary>Fraction of the closest point on the piece (unclamped when extend is true for a straight piece).</summary>
        public double ClosestT(Point3d p, bool extend = false)
        {
            if (!IsArc)
            {
                var d = End - Start;
                var l2 = d.DotProduct(d);
                if (l2 == 0) return 0;
                var t = (p - Start).DotProduct(d) / l2;
                return extend ? t : Math.Max(0, Math.Min(1, t));
            }
            var cs = Axes;
            var v = p - Center;
            var ang = Math.Atan2(v.DotProduct(cs.Yaxis), v.DotProduct(cs.Xaxis));
            var rel = (ang - StartAngle) * Math.Sign(Sweep);
            rel %= 2 * Math.PI;
            if (rel < 0) rel += 2 * Math.PI;
            var sweep = Math.Abs(Sweep);
            if (rel <= sweep) return rel / sweep;
            // Outside the sweep: the nearer end.
            return p.DistanceTo(Start) <= p.DistanceTo(End) ? 0 : 1;
        }

        /// <summary>Closest point along a projection direction (the piece is looked at along dir).</summary>
        public double ClosestT(Point3d p, Vector3d dir, bool extend = false)
        {
            if (dir.IsZeroLength()) return ClosestT(p, extend);
            var n = dir.GetNormal();
            Point3d Flat(Point3d q) => q - n * (q - p).DotProduct(n);
            if (!IsArc)
            {
                var a = Flat(Start); var b = Flat(End);
                var d = b - a; var l2 = d.DotProduct(d);
                if (l2 == 0) return 0;
                var t = (p - a).DotProduct(d) / l2;
                return extend ? t : Math.Max(0, Math.Min(1, t));
            }
            double best = 0, bestD = double.MaxValue;
            for (int i = 0; i <= 720; i++) { var t = i / 720.0; var dd = Flat(At(t)).DistanceTo(p); if (dd < bestD) { bestD = dd; best = t; } }
            return best;
        }

        public IEnumerable<Point3d> ExtentPoints()
        {
            yield return Start;
            yield return End;
            if (!IsArc) yield break;
            for (int k = -8; k <= 8; k++)
            {
                var a = k * Math.PI / 2;
                var rel = (a - StartAngle) * Math.Sign(Sweep);
                if (rel >= 0 && rel <= Math.Abs(Sweep)) yield return PointAtAngle(a);
            }
        }

        public CurvePiece Transformed(Matrix3d m)
        {
            if (!IsArc) return Line(Start.TransformBy(m), End.TransformBy(m), P0, P1);
            var s = Start.TransformBy(m); var e = End.TransformBy(m); var c = Center.TransformBy(m);
            var n = Normal.TransformBy(m).GetNormal();
            var mirrored = Axes.Xaxis.TransformBy(m).CrossProduct(Axes.Yaxis.TransformBy(m)).DotProduct(n) < 0;
            var cs = new Plane(c, n).GetCoordinateSystem();
            var sv = s - c;
            var a0 = Math.Atan2(sv.DotProduct(cs.Yaxis), sv.DotProduct(cs.Xaxis));
            return Arc(c, s.DistanceTo(c), n, a0, mirrored ? -Sweep : Sweep, P0, P1);
        }

        /// <summary>Points along the piece, at most every 'step' radians for arcs.</summary>
        public IEnumerable<Point3d> Sample(double step = Math.PI / 90)
        {
            if (!IsArc) { yield return Start; yield break; }
            int n = Math.Max(1, (int)Math.Ceiling(Math.Abs(Sweep) / step));
            for (int i = 0; i < n; i++) yield return At((double)i / n);
        }

        /// <summary>Intersections in the XY plane (fractions on this piece and on the other).</summary>
        public IEnumerable<(double t, double u)> Intersect(CurvePiece o, bool extendThis, bool extendOther)
        {
            var results = new List<(double, double)>();
            if (!IsArc && !o.IsArc)
            {
                double x1 = Start.X, y1 = Start.Y, dx1 = End.X - x1, dy1 = End.Y - y1;
                double x2 = o.Start.X, y2 = o.Start.Y, dx2 = o.End.X - x2, dy2 = o.End.Y - y2;
                var den = dx1 * dy2 - dy1 * dx2;
                if (Math.Abs(den) < 1e-300) return results;
                var t = ((x2 - x1) * dy2 - (y2 - y1) * dx2) / den;
                var u = ((x2 - x1) * dy1 - (y2 - y1) * dx1) / den;
                const double e = 1e-12;
                if ((extendThis || (t >= -e && t <= 1 + e)) && (extendOther || (u >= -e && u <= 1 + e))) results.Add((t, u));
                return results;
            }
            if (IsArc && !o.IsArc) return o.Intersect(this, extendOther, extendThis).Select(r => (r.u, r.t));
            var arc = new CircularArc2d(new Point2d(o.Center.X, o.Center.Y), o.Radius);
            Point2d[] hits;
            if (!IsArc) hits = arc.IntersectWith(new Line2d(new Point2d(Start.X, Start.Y), new Point2d(End.X, End.Y)));
            else hits = arc.IntersectWith(new CircularArc2d(new Point2d(Center.X, Center.Y), Radius));
            foreach (var h in hits ?? Array.Empty<Point2d>())
            {
                var p = new Point3d(h.X, h.Y, Start.Z);
                var t = ClosestT(p, !IsArc && extendThis);
                var u = o.ClosestT(p);
                if (At(t).DistanceTo(p) < 1e-8 * Math.Max(1, Length) && o.At(u).DistanceTo(p) < 1e-8 * Math.Max(1, o.Length)) results.Add((t, u));
            }
            return results;
        }
    }
}
