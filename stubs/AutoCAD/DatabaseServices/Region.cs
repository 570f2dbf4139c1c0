// Part of the AutoCAD stand-in (stubs/AutoCAD): stands in for AutoCAD's .NET API, written from the project's callers.
using Autodesk.AutoCAD.Geometry;
using Clipper2Lib;

namespace Autodesk.AutoCAD.DatabaseServices
{
    /// <summary>Planar area (in the XY plane) bounded by polygon loops; its arcs are flattened. Boolean operations hand on to Clipper2.</summary>
    public class Region : Entity
    {
        internal List<List<Point2d>> loops = new();
        internal double elevation;

        public Vector3d Normal => Vector3d.ZAxis;
        public double Area => Math.Abs(loops.Sum(l => Clipper.Area(ToPath(l))));

        /// <summary>One region per closed curve of the collection (open curves make none).</summary>
        public static DBObjectCollection CreateFromCurves(DBObjectCollection curveSegments)
        {
            var result = new DBObjectCollection();
            foreach (DBObject o in curveSegments)
            {
                if (o is not Curve c || c.Pieces().Count == 0 || !(c.Closed || c.StartPoint.IsEqualTo(c.EndPoint))) continue;
                var pts = c.Pieces().SelectMany(p => p.Sample()).Select(p => new Point2d(p.X, p.Y)).ToList();
                var r = new Region { elevation = c.Pieces().FirstOrDefault()?.Start.Z ?? 0 };
                r.loops.Add(pts);
                r.SetPropertiesFrom(c);
                result.Add(r);
            }
            return result;
        }

        private static PathD ToPath(List<Point2d> l) => new(l.Select(p => new PointD(p.X, p.Y)));
        private PathsD Paths() => new(loops.Select(ToPath));

        /// <summary>Unites, subtracts or intersects the other region into this one; the other is left empty.</summary>
        public void BooleanOperation(BooleanOperationType operation, Region otherRegion)
        {
            PathsD a = Paths(), b = otherRegion.Paths();
            var r = operation switch
            {
                BooleanOperationType.BoolUnite => Clipper.Union(a, b, FillRule.EvenOdd, 8),
                BooleanOperationType.BoolSubtract => Clipper.Difference(a, b, FillRule.EvenOdd, 8),
                _ => Clipper.Intersect(a, b, FillRule.EvenOdd, 8),
            };
            loops = r.Select(p => p.Select(q => new Point2d(q.x, q.y)).ToList()).ToList();
            otherRegion.loops = new List<List<Point2d>>();
        }

        public bool IsNull => loops.Count == 0;

        internal override IEnumerable<Point3d> ExtentPoints() => loops.SelectMany(l => l).Select(p => new Point3d(p.X, p.Y, elevation));

        public override void TransformBy(Matrix3d m)
        {
            loops = loops.Select(l => l.Select(p => new Point3d(p.X, p.Y, elevation).TransformBy(m)).Select(p => new Point2d(p.X, p.Y)).ToList()).ToList();
            elevation = new Point3d(0, 0, elevation).TransformBy(m).Z;
        }

        /// <summary>The boundary as lines.</summary>
        public override void Explode(DBObjectCollection entitySet)
        {
            foreach (var l in loops)
                for (int i = 0; i < l.Count; i++)
                {
                    var a = l[i]; var b = l[(i + 1) % l.Count];
                    var line = new Line(new Point3d(a.X, a.Y, elevation), new Point3d(b.X, b.Y, elevation));
                    line.SetPropertiesFrom(this);
                    entitySet.Add(line);
                }
        }
    }
}
