// Part of the AutoCAD stand-in (stubs/AutoCAD): stands in for AutoCAD's .NET API, written from the project's callers.
namespace Autodesk.AutoCAD.Geometry
{
    /// <summary>
    /// Circular arc: angles start at the X axis and run counter-clockwise, or clockwise when IsClockWise;
    /// EndAngle is always above StartAngle (sweep = EndAngle - StartAngle).
    /// </summary>
    public class CircularArc2d : Curve2d
    {
        public CircularArc2d(Point2d center, double radius) : this(center, radius, 0, 2 * Math.PI, false) { }

        public CircularArc2d(Point2d center, double radius, double startAngle, double endAngle, bool isClockWise)
        {
            Center = center; Radius = radius; IsClockWise = isClockWise;
            StartAngle = Normalize(startAngle);
            var sweep = endAngle - startAngle;
            if (sweep <= 0 || sweep > 2 * Math.PI) sweep = Normalize(sweep);
            if (sweep == 0) sweep = 2 * Math.PI;
            EndAngle = StartAngle + sweep;
        }

        /// <summary>Arc through three points, from the first to the third.</summary>
        public CircularArc2d(Point2d start, Point2d point, Point2d end)
        {
            double ax = start.X, ay = start.Y, bx = point.X, by = point.Y, cx = end.X, cy = end.Y;
            double d = 2 * (ax * (by - cy) + bx * (cy - ay) + cx * (ay - by));
            if (Math.Abs(d) < 1e-300) throw new ArgumentException("The three points are collinear.");
            double a2 = ax * ax + ay * ay, b2 = bx * bx + by * by, c2 = cx * cx + cy * cy;
            Center = new Point2d((a2 * (by - cy) + b2 * (cy - ay) + c2 * (ay - by)) / d, (a2 * (cx - bx) + b2 * (ax - cx) + c2 * (bx - ax)) / d);
            Radius = Center.GetDistanceTo(start);
            IsClockWise = d < 0;
            StartAngle = AngleOf(start);
            var e = AngleOf(end);
            EndAngle = e > StartAngle ? e : e + 2 * Math.PI;
        }

        public Point2d Center { get; }
        public double Radius { get; }
        public double StartAngle { get; }
        public double EndAngle { get; }
        public bool IsClockWise { get; }
        public Point2d StartPoint => PointAt(StartAngle);
        public Point2d EndPoint => PointAt(EndAngle);
        public bool IsClosed() => EndAngle - StartAngle >= 2 * Math.PI - 1e-12;
        public double Length => Radius * (EndAngle - StartAngle);

        private static double Normalize(double a)
        {
            a %= 2 * Math.PI;
            return a < 0 ? a + 2 * Math.PI : a;
        }

        private double AngleOf(Point2d p)
        {
            var a = Math.Atan2(p.Y - Center.Y, p.X - Center.X);
            return Normalize(IsClockWise ? -a : a);
        }

        private Point2d PointAt(double angle)
        {
            var a = IsClockWise ? -angle : angle;
            return new Point2d(Center.X + Radius * Math.Cos(a), Center.Y + Radius * Math.Sin(a));
        }

        /// <summary>Whether a point of the circle lies on the arc's sweep.</summary>
        public bool IsOn(Point2d p)
        {
            if (Math.Abs(p.GetDistanceTo(Center) - Radius) > 1e-9 * Math.Max(1, Radius)) return false;
            var a = AngleOf(p);
            if (a < StartAngle) a += 2 * Math.PI;
            return a <= EndAngle + 1e-12;
        }

        /// <summary>Intersection points with another arc, or null when there are none.</summary>
        public Point2d[] IntersectWith(CircularArc2d other)
        {
            double d = Center.GetDistanceTo(other.Center);
            if (d < 1e-12 || d > Radius + other.Radius || d < Math.Abs(Radius - other.Radius)) return null;
            double a = (Radius * Radius - other.Radius * other.Radius + d * d) / (2 * d);
            double h = Math.Sqrt(Math.Max(0, Radius * Radius - a * a));
            var u = (other.Center - Center) / d;
            var m = Center + u * a;
            var pts = h < 1e-12 ? new[] { m } : new[] { m + u.GetPerpendicularVector() * h, m - u.GetPerpendicularVector() * h };
            return Keep(pts.Where(p => IsOn(p) && other.IsOn(p)));
        }

        /// <summary>Intersection points with an unbounded line, or null when there are none.</summary>
        public Point2d[] IntersectWith(Line2d line)
        {
            var dir = line.Direction;
            var f = line.PointOnLine - Center;
            double b = f.DotProduct(dir), c = f.DotProduct(f) - Radius * Radius, disc = b * b - c;
            if (disc < 0) return null;
            var s = Math.Sqrt(disc);
            var pts = s < 1e-12 ? new[] { line.PointOnLine + dir * -b } : new[] { line.PointOnLine + dir * (-b - s), line.PointOnLine + dir * (-b + s) };
            return Keep(pts.Where(IsOn));
        }

        private static Point2d[] Keep(IEnumerable<Point2d> pts)
        {
            var a = pts.ToArray();
            return a.Length == 0 ? null : a;
        }

        /// <summary>n points evenly spread over the arc, both ends included.</summary>
        public Point2d[] GetSamplePoints(int numSample)
        {
            var n = Math.Max(2, numSample);
            var r = new Point2d[n];
            for (int i = 0; i < n; i++) r[i] = PointAt(StartAngle + (EndAngle - StartAngle) * i / (n - 1));
            return r;
        }
    }
}
