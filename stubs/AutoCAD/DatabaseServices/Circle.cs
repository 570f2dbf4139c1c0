// Part of the AutoCAD stand-in (stubs/AutoCAD): stands in for AutoCAD's .NET API, written from the project's callers.
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public class Circle : Curve
    {
        public Circle() { }
        public Circle(Point3d center, Vector3d normal, double radius) { Center = center; Normal = normal; Radius = radius; }
        public Point3d Center { get; set; }
        public double Radius { get; set; }
        public Vector3d Normal { get; set; } = Vector3d.ZAxis;
        public double Diameter { get => 2 * Radius; set => Radius = value / 2; }
        public double Circumference => 2 * Math.PI * Radius;
        public override bool Closed { get => true; set { } }
        internal override IList<CurvePiece> Pieces() => new[] { CurvePiece.Arc(Center, Radius, Normal, 0, 2 * Math.PI, 0, 2 * Math.PI) };
        public override void TransformBy(Matrix3d m)
        {
            // Non-uniform scaling is not rejected here as AutoCAD does; the radius follows the
            // transformed start point.
            var p = Pieces()[0].Transformed(m);
            Center = p.Center; Radius = p.Radius; Normal = p.Normal;
        }
    }
}
