using Autodesk.AutoCAD.Geometry;
using System;

namespace ZENVERO.Acad.Utils.Extensions.GeometryExtensions
{
    /// <summary>
    /// One segment of a lightweight polyline: start and end points and the bulge of the arc between
    /// them (0 for a straight segment, negative for a clockwise arc).
    /// </summary>
    public class PolylineSegment
    {
        public PolylineSegment(Point2d startPoint, Point2d endPoint, double bulge = 0.0)
        {
            StartPoint = startPoint;
            EndPoint = endPoint;
            Bulge = bulge;
        }

        public PolylineSegment(LineSegment2d line)
            : this(line.StartPoint, line.EndPoint)
        {
        }

        public PolylineSegment(CircularArc2d arc)
            : this(arc.StartPoint, arc.EndPoint, Math.Tan((arc.EndAngle - arc.StartAngle) / 4.0) * (arc.IsClockWise ? -1.0 : 1.0))
        {
        }

        public Point2d StartPoint { get; }

        public Point2d EndPoint { get; }

        public double Bulge { get; }
    }
}
