// Part of the AutoCAD stand-in (stubs/AutoCAD): stands in for AutoCAD's .NET API, written from the project's callers.
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.DatabaseServices
{
    /// <summary>Counter-clockwise arc about Normal; angles from the OCS X axis; the parameter is the angle.</summary>
    public class Arc : Curve
    {
        public Arc() { }
        public Arc(Point3d center, double radius, double startAngle, double endAngle) { Center = center; Radius = radius; StartAngle = startAngle; EndAngle = endAngle; }
        public Arc(Point3d center, Vector3d normal, double radius, double startAngle, double endAngle) : this(center, radius, startAngle, endAngle) { Normal = normal; }

        public Point3d Center { get; set; }
        public double Radius { get; set; }
        public double StartAngle { get; set; }
        public double EndAngle { get; set; }
        public Vector3d Normal { get; set; } = Vector3d.ZAxis;
        public double Thickness { get; set; }
        public double TotalAngle { get { var s = (EndAngle - StartAngle) % (2 * Math.PI); return s <= 0 ? s + 2 * Math.PI : s; } }
        public override double StartParam => StartAngle;
        public override double EndParam => StartAngle + TotalAngle;

        internal override IList<CurvePiece> Pieces() => new[] { CurvePiece.Arc(Center, Radius, Normal, StartAngle, TotalAngle, StartAngle, StartAngle + TotalAngle) };

        internal static Arc FromPiece(CurvePiece p)
        {
            var cs = new Plane(p.Center, p.Normal).GetCoordinateSystem();
            double Ang(Point3d q) { var v = q - p.Center; return Math.Atan2(v.DotProduct(cs.Yaxis), v.DotProduct(cs.Xaxis)); }
            return p.Sweep >= 0 ? new Arc(p.Center, p.Normal, p.Radius, Ang(p.Start), Ang(p.End)) : new Arc(p.Center, p.Normal, p.Radius, Ang(p.End), Ang(p.Start));
        }

        public override void TransformBy(Matrix3d m)
        {
            var a = FromPiece(Pieces()[0].Transformed(m));
            Center = a.Center; Radius = a.Radius; Normal = a.Normal; StartAngle = a.StartAngle; EndAngle = a.EndAngle;
        }
    }
}
