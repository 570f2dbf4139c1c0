// Part of the AutoCAD stand-in (stubs/AutoCAD): stands in for AutoCAD's .NET API, written from the project's callers.
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.DatabaseServices
{
    /// <summary>Ellipse or elliptical arc; its pieces approximate it with 96 chords per turn.</summary>
    public class Ellipse : Curve
    {
        public Ellipse() { }
        public Ellipse(Point3d center, Vector3d unitNormal, Vector3d majorAxis, double radiusRatio, double startAngle, double endAngle)
        {
            Center = center; Normal = unitNormal; MajorAxis = majorAxis; RadiusRatio = radiusRatio; StartAngle = startAngle; EndAngle = endAngle;
        }
        public Point3d Center { get; set; }
        public Vector3d Normal { get; set; } = Vector3d.ZAxis;
        public Vector3d MajorAxis { get; set; } = Vector3d.XAxis;
        public double RadiusRatio { get; set; } = 1;
        public double StartAngle { get; set; }
        public double EndAngle { get; set; } = 2 * Math.PI;
        public Vector3d MinorAxis => Normal.GetNormal().CrossProduct(MajorAxis) * RadiusRatio;
        public double MajorRadius => MajorAxis.Length;
        public double MinorRadius => MajorAxis.Length * RadiusRatio;
        public override double StartParam => StartAngle;
        public override double EndParam { get { var e = EndAngle; while (e <= StartAngle) e += 2 * Math.PI; return e; } }
        private Point3d At(double a) => Center + MajorAxis * Math.Cos(a) + MinorAxis * Math.Sin(a);

        internal override IList<CurvePiece> Pieces()
        {
            double s = StartParam, e = EndParam;
            int n = Math.Max(4, (int)Math.Ceiling((e - s) / (2 * Math.PI) * 96));
            return Enumerable.Range(0, n).Select(i => CurvePiece.Line(At(s + (e - s) * i / n), At(s + (e - s) * (i + 1) / n), s + (e - s) * i / n, s + (e - s) * (i + 1) / n)).ToList();
        }

        public override Point3d GetPointAtParameter(double value) => At(value);

        public override void TransformBy(Matrix3d m)
        {
            Center = Center.TransformBy(m); MajorAxis = MajorAxis.TransformBy(m); Normal = Normal.TransformBy(m).GetNormal();
        }
    }
}
