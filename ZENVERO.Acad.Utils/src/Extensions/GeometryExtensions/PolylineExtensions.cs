using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

namespace ZENVERO.Acad.Utils.Extensions.GeometryExtensions
{
    /// <summary>
    /// Provides extension methods for the Polyline type.
    /// </summary>
    public static class PolylineExtensions
    {
        /// <summary>
        /// Area centroid (WCS) of the polyline taken as closed, arc segments included: the
        /// triangles fanned from the first vertex plus each arc's circular segment, weighted by
        /// their signed areas.
        /// </summary>
        public static Point3d Centroid(this Polyline pl)
        {
            Point2d p0 = pl.GetPoint2dAt(0);
            int count = pl.NumberOfVertices;
            double area = 0.0, x = 0.0, y = 0.0;
            for (int i = 0; i < count; i++)
            {
                Point2d p1 = pl.GetPoint2dAt(i), p2 = pl.GetPoint2dAt((i + 1) % count);
                double triangle = ((p1.X - p0.X) * (p2.Y - p0.Y) - (p2.X - p0.X) * (p1.Y - p0.Y)) / 2.0;
                area += triangle;
                x += triangle * (p0.X + p1.X + p2.X) / 3.0;
                y += triangle * (p0.Y + p1.Y + p2.Y) / 3.0;
                if (pl.GetBulgeAt(i) != 0.0 && (i < count - 1 || pl.Closed))
                {
                    CircularArc2d arc = pl.GetArcSegment2dAt(i);
                    double arcArea = arc.AlgebricArea();
                    Point2d arcCentroid = arc.Centroid();
                    area += arcArea;
                    x += arcArea * arcCentroid.X;
                    y += arcArea * arcCentroid.Y;
                }
            }

            return new Point3d(x / area, y / area, pl.Elevation).TransformBy(Matrix3d.PlaneToWorld(pl.Normal));
        }
    }
}
