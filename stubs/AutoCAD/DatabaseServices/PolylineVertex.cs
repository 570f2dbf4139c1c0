// Part of the AutoCAD stand-in (stubs/AutoCAD): stands in for AutoCAD's .NET API, written from the project's callers.
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.DatabaseServices
{
    /// <summary>One vertex of a lightweight polyline, in its object coordinate system.</summary>
    internal struct PolylineVertex
    {
        public PolylineVertex(Point2d point, double bulge, double startWidth, double endWidth) { Point = point; Bulge = bulge; StartWidth = startWidth; EndWidth = endWidth; }
        public Point2d Point;
        public double Bulge, StartWidth, EndWidth;
    }
}
