using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ZENVERO.Acad.Utils.Extensions.GeometryExtensions
{
    /// <summary>
    /// Polyline segments in 2D, in the plane of the curve they come from; Join chains them and
    /// ToPolyline turns a chain into a polyline.
    /// </summary>
    public class PolylineSegmentCollection : List<PolylineSegment>
    {
        public PolylineSegmentCollection()
        {
        }

        public PolylineSegmentCollection(IEnumerable<PolylineSegment> segments)
            : base(segments)
        {
        }

        /// <summary>
        /// A circle as two half circles.
        /// </summary>
        public PolylineSegmentCollection(Circle circle)
        {
            Point2d center = circle.Center.Convert2d(new Plane(Point3d.Origin, circle.Normal));
            Point2d left = new Point2d(center.X - circle.Radius, center.Y);
            Point2d right = new Point2d(center.X + circle.Radius, center.Y);
            Add(new PolylineSegment(left, right, 1.0));
            Add(new PolylineSegment(right, left, 1.0));
        }

        /// <summary>
        /// An ellipse (or elliptical arc) as arcs, each through the start, middle and end of one
        /// sixteenth of a full turn.
        /// </summary>
        public PolylineSegmentCollection(Ellipse ellipse)
        {
            var plane = new Plane(Point3d.Origin, ellipse.Normal);
            double start = ellipse.StartParam, end = ellipse.EndParam;
            int count = Math.Max(1, (int)Math.Ceiling((end - start) / (Math.PI / 8.0)));
            double step = (end - start) / count;
            for (int i = 0; i < count; i++)
            {
                double param = start + step * i;
                Add(new PolylineSegment(new CircularArc2d(
                    ellipse.GetPointAtParameter(param).Convert2d(plane),
                    ellipse.GetPointAtParameter(param + step / 2.0).Convert2d(plane),
                    ellipse.GetPointAtParameter(param + step).Convert2d(plane))));
            }
        }

        /// <summary>
        /// The segments of a lightweight polyline, in its own plane.
        /// </summary>
        public PolylineSegmentCollection(Curve curve)
        {
            if (!(curve is Polyline polyline))
            {
                throw new NotSupportedException();
            }

            int last = polyline.Closed ? polyline.NumberOfVertices : polyline.NumberOfVertices - 1;
            for (int i = 0; i < last; i++)
            {
                Add(new PolylineSegment(polyline.GetPoint2dAt(i),
                    polyline.GetPoint2dAt((i + 1) % polyline.NumberOfVertices),
                    polyline.GetBulgeAt(i)));
            }
        }

        /// <summary>
        /// Groups the segments into chains joined end to start (turning segments round where
        /// needed), in the order they connect.
        /// </summary>
        public IEnumerable<PolylineSegmentCollection> Join()
        {
            var remaining = new List<PolylineSegment>(this);
            while (remaining.Count > 0)
            {
                var chain = new PolylineSegmentCollection { remaining[0] };
                remaining.RemoveAt(0);
                PolylineSegment next;
                do
                {
                    Point2d start = chain[0].StartPoint, end = chain[chain.Count - 1].EndPoint;
                    if (start.IsEqualTo(end))
                    {
                        break;
                    }

                    next = remaining.FirstOrDefault(s => s.StartPoint.IsEqualTo(end) || s.EndPoint.IsEqualTo(end))
                        ?? remaining.FirstOrDefault(s => s.StartPoint.IsEqualTo(start) || s.EndPoint.IsEqualTo(start));
                    if (next == null)
                    {
                        break;
                    }

                    remaining.Remove(next);
                    var reversed = new PolylineSegment(next.EndPoint, next.StartPoint, -next.Bulge);
                    if (next.StartPoint.IsEqualTo(end))
                    {
                        chain.Add(next);
                    }
                    else if (next.EndPoint.IsEqualTo(end))
                    {
                        chain.Add(reversed);
                    }
                    else
                    {
                        chain.Insert(0, next.EndPoint.IsEqualTo(start) ? next : reversed);
                    }
                }
                while (remaining.Count > 0);

                yield return chain;
            }
        }

        /// <summary>
        /// A polyline through the segments (which must follow one another); closed when the last
        /// segment ends where the first starts. Null when the collection is empty.
        /// </summary>
        public Polyline ToPolyline()
        {
            if (Count == 0)
            {
                return null;
            }

            var polyline = new Polyline();
            for (int i = 0; i < Count; i++)
            {
                polyline.AddVertexAt(i, this[i].StartPoint, this[i].Bulge, 0.0, 0.0);
            }

            if (this[Count - 1].EndPoint.IsEqualTo(this[0].StartPoint))
            {
                polyline.Closed = true;
            }
            else
            {
                polyline.AddVertexAt(Count, this[Count - 1].EndPoint, 0.0, 0.0, 0.0);
            }

            return polyline;
        }
    }
}
