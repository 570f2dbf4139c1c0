// Part of the AutoCAD stand-in (stubs/AutoCAD): stands in for AutoCAD's .NET API, written from the project's callers.
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD.DatabaseServices
{
    /// <summary>Curve queries computed from the curve's pieces (parameters, distances, closest points, area).</summary>
    public class Curve : Entity
    {
        internal virtual IList<CurvePiece> Pieces() => Array.Empty<CurvePiece>();
        internal override IList<CurvePiece> IntersectionPieces() => Pieces();
        internal override IEnumerable<Point3d> ExtentPoints() => Pieces().SelectMany(p => p.ExtentPoints());

        private CurvePiece[] NonEmpty() { var p = Pieces().ToArray(); return p.Length > 0 ? p : throw new Runtime.Exception(ErrorStatus.NotApplicable, "Empty curve"); }

        public virtual Point3d StartPoint { get => NonEmpty()[0].Start; set => throw new Runtime.Exception(ErrorStatus.NotApplicable); }
        public virtual Point3d EndPoint { get => NonEmpty()[^1].End; set => throw new Runtime.Exception(ErrorStatus.NotApplicable); }
        public virtual double StartParam => Pieces().FirstOrDefault()?.P0 ?? 0;
        public virtual double EndParam => Pieces().LastOrDefault()?.P1 ?? 0;
        public virtual bool Closed { get => Pieces().Count > 0 && StartPoint.IsEqualTo(EndPoint); set => throw new Runtime.Exception(ErrorStatus.NotApplicable); }
        /// <summary>
        /// Always false in this stub, even for a circle, which AutoCAD reports as periodic.
        /// </summary>
        public bool IsPeriodic => false;
        public double Length => Pieces().Sum(p => p.Length);

        /// <summary>Enclosed area (as if closed), by the shoelace sum over the pieces plus the circular segments of arcs.</summary>
        public virtual double Area
        {
            get
            {
                var pieces = Pieces();
                if (pieces.Count == 0) return 0;
                var n = pieces[0].Normal;
                var cs = new Plane(Point3d.Origin, n).GetCoordinateSystem();
                double sum = 0;
                foreach (var p in pieces)
                {
                    double x1 = p.Start.GetAsVector().DotProduct(cs.Xaxis), y1 = p.Start.GetAsVector().DotProduct(cs.Yaxis);
                    double x2 = p.End.GetAsVector().DotProduct(cs.Xaxis), y2 = p.End.GetAsVector().DotProduct(cs.Yaxis);
                    sum += (x1 * y2 - x2 * y1) / 2;
                    if (p.IsArc)
                    {
                        var s = Math.Sign(p.Sweep * p.Normal.DotProduct(n));
                        var th = Math.Abs(p.Sweep);
                        sum += s * p.Radius * p.Radius * (th - Math.Sin(th)) / 2;
                    }
                }
                var last = pieces[^1].End; var first = pieces[0].Start;
                sum += (last.GetAsVector().DotProduct(cs.Xaxis) * first.GetAsVector().DotProduct(cs.Yaxis) - first.GetAsVector().DotProduct(cs.Xaxis) * last.GetAsVector().DotProduct(cs.Yaxis)) / 2;
                return Math.Abs(sum);
            }
        }

        private (CurvePiece piece, double t) Locate(double param)
        {
            var pieces = NonEmpty();
            if (param < pieces[0].P0 - 1e-9 || param > pieces[^1].P1 + 1e-9) throw new Runtime.Exception(ErrorStatus.InvalidInput, "Parameter out of range");
            foreach (var p in pieces)
                if (param <= p.P1 + 1e-12) return (p, p.P1 == p.P0 ? 0 : Math.Max(0, (param - p.P0) / (p.P1 - p.P0)));
            return (pieces[^1], 1);
        }

        public virtual Point3d GetPointAtParameter(double value) { var (p, t) = Locate(value); return p.At(t); }
        public virtual Vector3d GetFirstDerivative(double value) { var (p, t) = Locate(value); return p.TangentAt(t) * (p.Length / Math.Max(1e-300, p.P1 - p.P0)); }
        public Vector3d GetFirstDerivative(Point3d point) => GetFirstDerivative(GetParameterAtPoint(point));

        public virtual double GetDistanceAtParameter(double value)
        {
            double d = 0;
            foreach (var p in NonEmpty())
            {
                if (value >= p.P1) { d += p.Length; continue; }
                if (value > p.P0) d += p.Length * (value - p.P0) / (p.P1 - p.P0);
                break;
            }
            return d;
        }

        public virtual double GetParameterAtDistance(double dist)
        {
            if (dist < -1e-9 || dist > Length + 1e-9) throw new Runtime.Exception(ErrorStatus.InvalidInput, "Distance out of range");
            foreach (var p in NonEmpty())
            {
                if (dist <= p.Length + 1e-12) return p.P0 + (p.Length == 0 ? 0 : Math.Min(1, dist / p.Length)) * (p.P1 - p.P0);
                dist -= p.Length;
            }
            return EndParam;
        }

        /// <summary>Parameter of a point on the curve; throws when the point is not on it.</summary>
        public virtual double GetParameterAtPoint(Point3d point)
        {
            foreach (var p in NonEmpty())
            {
                var t = p.ClosestT(point);
                if (p.At(t).DistanceTo(point) <= 1e-6 * Math.Max(1, p.Length)) return p.P0 + t * (p.P1 - p.P0);
            }
            throw new Runtime.Exception(ErrorStatus.InvalidInput, "Point is not on the curve");
        }

        public double GetDistAtPoint(Point3d point) => GetDistanceAtParameter(GetParameterAtPoint(point));
        public Point3d GetPointAtDist(double value) => GetPointAtParameter(GetParameterAtDistance(value));

        public Point3d GetClosestPointTo(Point3d givenPoint, bool extend)
        {
            var pieces = NonEmpty();
            Point3d best = pieces[0].Start; double bestD = double.MaxValue;
            for (int i = 0; i < pieces.Length; i++)
            {
                var p = pieces[i];
                bool ext = extend && !p.IsArc && !Closed && (i == 0 || i == pieces.Length - 1);
                var t = p.ClosestT(givenPoint, ext);
                if (ext && pieces.Length > 1) t = i == 0 ? Math.Min(t, 1) : Math.Max(t, 0);
                var q = p.At(t);
                var d = q.DistanceTo(givenPoint);
                if (d < bestD) { bestD = d; best = q; }
            }
            return best;
        }

        /// <summary>Closest point when the curve is looked at along a direction.</summary>
        public Point3d GetClosestPointTo(Point3d givenPoint, Vector3d direction, bool extend)
        {
            var n = direction.IsZeroLength() ? Vector3d.ZAxis : direction.GetNormal();
            Point3d best = default; double bestD = double.MaxValue;
            var pieces = NonEmpty();
            for (int i = 0; i < pieces.Length; i++)
            {
                var p = pieces[i];
                bool ext = extend && !p.IsArc && !Closed && (i == 0 || i == pieces.Length - 1);
                // For arcs, this stub samples 721 points along the piece rather than solving
                // exactly, so the projected closest point on an arc is only approximate.
                var t = p.ClosestT(givenPoint, n, ext);
                if (ext && pieces.Length > 1) t = i == 0 ? Math.Min(t, 1) : Math.Max(t, 0);
                var q = p.At(t);
                var v = q - givenPoint;
                var d = (v - n * v.DotProduct(n)).Length;
                if (d < bestD) { bestD = d; best = q; }
            }
            return best;
        }

        public virtual Curve GetOffsetCurve(double offsetDist) => throw new Runtime.Exception(ErrorStatus.NotApplicable);
    }
}
