// Part of the AutoCAD stand-in (stubs/AutoCAD): stands in for AutoCAD's .NET API, written from the project's callers.
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.DatabaseServices
{
    /// <summary>Straight line; its parameter is the distance from the start point.</summary>
    public class Line : Curve
    {
        private Point3d start, end;
        public Line() { }
        public Line(Point3d pointer1, Point3d pointer2) { start = pointer1; end = pointer2; }
        public override Point3d StartPoint { get => start; set => start = value; }
        public override Point3d EndPoint { get => end; set => end = value; }
        public Vector3d Delta => end - start;
        public double Angle => new Vector2d(end.X - start.X, end.Y - start.Y).Angle;
        public Vector3d Normal { get; set; } = Vector3d.ZAxis;
        public double Thickness { get; set; }
        internal override IList<CurvePiece> Pieces() => new[] { CurvePiece.Line(start, end, 0, start.DistanceTo(end)) };
        public override void TransformBy(Matrix3d m) { start = start.TransformBy(m); end = end.TransformBy(m); Normal = Normal.TransformBy(m).GetNormal(); }
        public override double Area => 0;
    }
}
