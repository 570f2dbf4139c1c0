// Part of the AutoCAD stand-in (stubs/AutoCAD): stands in for AutoCAD's .NET API, written from the project's callers.
namespace Autodesk.AutoCAD.Geometry
{
    /// <summary>Unbounded line through a point with a direction.</summary>
    public class Line2d
    {
        public Line2d(Point2d point, Vector2d direction) { PointOnLine = point; Direction = direction.GetNormal(); }
        public Line2d(Point2d p1, Point2d p2) : this(p1, p2 - p1) { }
        public Point2d PointOnLine { get; }
        public Vector2d Direction { get; }
    }
}
