// Part of the AutoCAD stand-in (stubs/AutoCAD): stands in for AutoCAD's .NET API, written from the project's callers.
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.DatabaseServices
{
    /// <summary>Spline kept as its fit points; its pieces are the chords between them.</summary>
    public class Spline : Curve
    {
        internal List<Point3d> fitPoints = new();
        public Spline() { }
        public Spline(Point3dCollection fitPoints, int order, double fitTolerance) { this.fitPoints.AddRange(fitPoints.Cast<Point3d>()); }
        public int NumFitPoints => fitPoints.Count;
        public Point3d GetFitPointAt(int index) => fitPoints[index];
        internal override IList<CurvePiece> Pieces() =>
            Enumerable.Range(0, Math.Max(0, fitPoints.Count - 1)).Select(i => CurvePiece.Line(fitPoints[i], fitPoints[i + 1], i, i + 1)).ToList();

        public Curve ToPolyline() => ToPolyline(false, false);
        public Curve ToPolyline(bool convertAsArcs, bool splineHasArcs)
        {
            var pl = new Polyline();
            for (int i = 0; i < fitPoints.Count; i++) pl.AddVertexAt(i, new Point2d(fitPoints[i].X, fitPoints[i].Y), 0, 0, 0);
            pl.Elevation = fitPoints.Count > 0 ? fitPoints[0].Z : 0;
            pl.SetPropertiesFrom(this);
            return pl;
        }

        public override void TransformBy(Matrix3d m) { for (int i = 0; i < fitPoints.Count; i++) fitPoints[i] = fitPoints[i].TransformBy(m); }
    }
}
