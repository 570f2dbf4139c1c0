// Part of the AutoCAD stand-in (stubs/AutoCAD): stands in for AutoCAD's .NET API, written from the project's callers.
namespace Autodesk.AutoCAD.Geometry
{
    public class LineSegment3d
    {
        public LineSegment3d(Point3d start, Point3d end) { StartPoint = start; EndPoint = end; }
        public Point3d StartPoint { get; }
        public Point3d EndPoint { get; }
        public Point3d MidPoint => StartPoint + (EndPoint - StartPoint) / 2;
        public double Length => StartPoint.DistanceTo(EndPoint);
        public Vector3d Direction => (EndPoint - StartPoint).GetNormal();
    }
}
