// Part of the AutoCAD stand-in (stubs/AutoCAD): stands in for AutoCAD's .NET API, written from the project's callers.
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD.DatabaseServices
{
    /// <summary>Lightweight polyline: 2D vertices with bulges in the plane given by Normal and Elevation. Parameter = vertex index + fraction.</summary>
    public class Polyline : Curve
    {
        internal List<PolylineVertex> vertices = new();
        private bool closed;

        public Polyline() { }
        public Polyline(int vertices) { this.vertices.Capacity = vertices; }

        public int NumberOfVertices => vertices.Count;
        public override bool Closed { get => closed; set => closed = value; }
        public double Elevation { get; set; }
        public Vector3d Normal { get; set; } = Vector3d.ZAxis;
        public double Thickness { get; set; }
        public double ConstantWidth { get; set; }
        public bool HasBulges => vertices.Any(v => v.Bulge != 0);
        public bool IsOnlyLines => !HasBulges;
        public Plane GetPlane() => new Plane(GetPoint3dAt(0), Normal);

        private PolylineVertex V(int index) => index >= 0 && index < vertices.Count ? vertices[index] : throw new Runtime.Exception(ErrorStatus.InvalidIndex, "Vertex index out of range");

        public void AddVertexAt(int index, Point2d pt, double bulge, double startWidth, double endWidth)
        {
            if (index < 0 || index > vertices.Count) throw new Runtime.Exception(ErrorStatus.InvalidIndex, "Vertex index out of range");
            vertices.Insert(index, new PolylineVertex(pt, bulge, startWidth, endWidth));
        }

        public void RemoveVertexAt(int index) { V(index); vertices.RemoveAt(index); }
        public Point2d GetPoint2dAt(int index) => V(index).Point;
        public Point3d GetPoint3dAt(int index) => ToWorld(V(index).Point);
        public void SetPointAt(int index, Point2d pt) { var v = V(index); v.Point = pt; vertices[index] = v; }
        public double GetBulgeAt(int index) => V(index).Bulge;
        public void SetBulgeAt(int index, double bulge) { var v = V(index); v.Bulge = bulge; vertices[index] = v; }
        public double GetStartWidthAt(int index) => V(index).StartWidth;
        public double GetEndWidthAt(int index) => V(index).EndWidth;
        public void SetStartWidthAt(int index, double w) { var v = V(index); v.StartWidth = w; vertices[index] = v; }
        public void SetEndWidthAt(int index, double w) { var v = V(index); v.EndWidth = w; vertices[index] = v; }

        private Point3d ToWorld(Point2d p) => new Point3d(p.X, p.Y, Elevation).TransformBy(Matrix3d.PlaneToWorld(Normal));
        private int SegmentCount => vertices.Count < 2 ? 0 : closed ? vertices.Count : vertices.Count - 1;
        private (Point2d a, Point2d b) Segment(int i) => (vertices[i].Point, vertices[(i + 1) % vertices.Count].Point);

        /// <summary>The arc of segment index (from that vertex to the next) in the polyline's own plane.</summary>
        public CircularArc2d GetArcSegment2dAt(int index)
        {
            if (index < 0 || index >= SegmentCount || V(index).Bulge == 0) throw new Runtime.Exception(ErrorStatus.InvalidInput, "Segment is not an arc");
            var (a, b) = Segment(index);
            var bulge = vertices[index].Bulge;
            var mid = new Point2d((a.X + b.X) / 2 + (b.Y - a.Y) * bulge / 2, (a.Y + b.Y) / 2 - (b.X - a.X) * bulge / 2);
            return new CircularArc2d(a, mid, b);
        }

        public LineSegment2d GetLineSegment2dAt(int index)
        {
            if (index < 0 || index >= SegmentCount) throw new Runtime.Exception(ErrorStatus.InvalidInput, "No such segment");
            var (a, b) = Segment(index);
            return new LineSegment2d(a, b);
        }

        public LineSegment3d GetLineSegmentAt(int index)
        {
            var s = GetLineSegment2dAt(index);
            return new LineSegment3d(ToWorld(s.StartPoint), ToWorld(s.EndPoint));
        }

        internal override IList<CurvePiece> Pieces()
        {
            var list = new List<CurvePiece>();
            if (vertices.Count == 1) list.Add(CurvePiece.Line(GetPoint3dAt(0), GetPoint3dAt(0), 0, 0));
            var toWorld = Matrix3d.PlaneToWorld(Normal);
            for (int i = 0; i < SegmentCount; i++)
            {
                var (a, b) = Segment(i);
                var bulge = vertices[i].Bulge;
                if (bulge == 0 || a.GetDistanceTo(b) == 0) { list.Add(CurvePiece.Line(ToWorld(a), ToWorld(b), i, i + 1)); continue; }
                var arc = GetArcSegment2dAt(i);
                var sweep = 4 * Math.Atan(bulge);
                var start = Math.Atan2(a.Y - arc.Center.Y, a.X - arc.Center.X);
                // The arc in OCS, then placed in the world (the OCS X axis is the plane's arbitrary axis).
                var piece = CurvePiece.Arc(new Point3d(arc.Center.X, arc.Center.Y, Elevation), arc.Radius, Vector3d.ZAxis, start, sweep, i, i + 1);
                list.Add(piece.Transformed(toWorld));
            }
            return list;
        }

        public override Point3d StartPoint { get => GetPoint3dAt(0); set => throw new Runtime.Exception(ErrorStatus.NotApplicable); }
        public override Point3d EndPoint { get => closed ? GetPoint3dAt(0) : GetPoint3dAt(vertices.Count - 1); set => throw new Runtime.Exception(ErrorStatus.NotApplicable); }
        public override double StartParam => 0;
        public override double EndParam => SegmentCount;

        public override void TransformBy(Matrix3d m)
        {
            // A non-uniform matrix is not refused: widths are scaled by the transformed X axis
            // length alone, whereas AutoCAD's polyline throws when scaled non-uniformly.
            var pts3 = Enumerable.Range(0, vertices.Count).Select(i => GetPoint3dAt(i).TransformBy(m)).ToList();
            var cs = new Plane(Point3d.Origin, Normal).GetCoordinateSystem();
            var newNormal = Normal.TransformBy(m).GetNormal();
            var mirrored = cs.Xaxis.TransformBy(m).CrossProduct(cs.Yaxis.TransformBy(m)).DotProduct(newNormal) < 0;
            var scale = cs.Xaxis.TransformBy(m).Length;
            var toPlane = Matrix3d.WorldToPlane(newNormal);
            Normal = newNormal;
            for (int i = 0; i < vertices.Count; i++)
            {
                var p = pts3[i].TransformBy(toPlane);
                var v = vertices[i];
                v.Point = new Point2d(p.X, p.Y);
                if (mirrored) v.Bulge = -v.Bulge;
                v.StartWidth *= scale; v.EndWidth *= scale;
                vertices[i] = v;
                Elevation = p.Z;
            }
        }

        public override void Explode(DBObjectCollection entitySet)
        {
            foreach (var p in Pieces())
            {
                Entity e = p.IsArc ? Arc.FromPiece(p) : new Line(p.Start, p.End);
                e.SetPropertiesFrom(this);
                entitySet.Add(e);
            }
        }

        /// <summary>
        /// Always throws here; AutoCAD's ConvertFrom turns a two-dimensional polyline into this
        /// lightweight one.
        /// </summary>
        public void ConvertFrom(Entity entity, bool transferId) => throw new Runtime.Exception(ErrorStatus.NotApplicable);
    }
}
