/*
 * Geometric helpers for CircularArc2d: the signed area between an arc and its chord, that region's
 * centroid, and tangent segments to a point or to a second circle. Centroid builds on
 * AlgebricArea. Both tangent methods find tangent points by meeting the arc with helper circles
 * built on right-angle constructions, and they return null when no tangents can be formed.
 */
using Autodesk.AutoCAD.Geometry;
using System;
using System.Linq;

namespace ZENVERO.Acad.Utils.Extensions.GeometryExtensions
{
    public static class CircularArc2DExtensions
    {
        public static double AlgebricArea(this CircularArc2d arc)
        {
            double m = arc.Radius;
            // Subtracts in the arc's direction of travel, so ang is its swept angle.
            double ang = arc.IsClockWise ?
                arc.StartAngle - arc.EndAngle :
                arc.EndAngle - arc.StartAngle;

            // Circular segment area r²(θ − sin θ)/2: radius 2 and θ = π give 4·π/2 = 2π, half the
            // disk.
            return (m * m * (ang - Math.Sin(ang))) / 2.0;
        }

        public static Point2d Centroid(this CircularArc2d arc)
        {
            Point2d start = arc.StartPoint, end = arc.EndPoint;

            double area = AlgebricArea(arc);
            double num = start.GetDistanceTo(end);
            double baseAngle = (end - start).Angle;

            // The segment centroid lies c³/(12A) from the center along the chord direction turned
            // by −90°, where c is the chord length; a semicircle of radius 2 gives 64/(24π) ≈
            // 0.85, which equals 4r/(3π).
            return Point2DExtensions.Polar(arc.Center,
                                           baseAngle - (Math.PI / 2.0),
                                           (num * num * num / (12 * area)));
        }


        /// <summary>
        /// Gets the tangent segments from a point to the arc's circle
        /// </summary>
        /// <param name="pt">Point the tangents go through</param>
        public static LineSegment2d[] GetTangentsTo(this CircularArc2d arc, Point2d pt)
        {
            Point2d orig = arc.Center;

            // keep a safe distance
            if (pt.GetDistanceTo(orig) <= arc.Radius)
                return null;

            // The helper circle has the center-to-pt segment as its diameter, so where it meets
            // the arc the angle between center and pt is a right angle, which makes those points
            // the tangent points; for center (0,0), radius 1 and pt (2,0), they are (0.5, ±0.866).
            Vector2d normVec = orig.GetVectorTo(pt) / 2.0;
            CircularArc2d tempArc = new CircularArc2d(orig + normVec, normVec.Length);
            Point2d[] knownPts = arc.IntersectWith(tempArc);

            if (knownPts == null)
                return null;

            LineSegment2d[] lines = new LineSegment2d[2];

            Vector2d fl = knownPts[0] - orig;
            // The sign of this expression picks the slot for knownPts[0], and XOR gives the other
            // slot to knownPts[1].
            int leftIndex = ((normVec.X * fl.Y) - normVec.Y - fl.X) > 0 ? 0 : 1;
            int rightIndex = leftIndex ^ 1;

            lines[leftIndex] = new LineSegment2d(knownPts[0], pt);
            lines[rightIndex] = new LineSegment2d(knownPts[1], pt);

            return lines;
        }

        /// <summary>
        /// Gets the tangent segments between the circles of two arcs
        /// </summary>
        /// <param name="arc">(target) owner arc</param>
        /// <param name="other"> source arc</param>
        /// <param name="flags">Tangent type required</param>
        public static LineSegment2d[] GetTangentsTo(this CircularArc2d arc, CircularArc2d other, TangentType flags)
        {
            double disCenters = arc.Center.GetDistanceTo(other.Center);

            /// tangents on the same center or 
            /// one circle is contained within the other
            /// because there will be no tangent points
            if (disCenters - Math.Abs(arc.Radius - other.Radius) <= Tolerance.Global.EqualPoint)
                return null;

            // If the radii sum reaches the center distance, the circles touch or cross, so no
            // inner tangents exist.
            bool overlapped = (arc.Radius + other.Radius) >= disCenters;

            if (overlapped && flags == TangentType.Inner)
                return null;

            CircularArc2d sTempArc, lTempArc;
            Point2d[] knownPts;
            Vector2d left, right;
            Vector2d normal = other.Center - arc.Center;
            int index1, index2;

            // Outer tangents fill slots 0–1 and inner ones fill slots 2–3; four slots are made
            // only when both kinds are requested and the circles are apart.
            LineSegment2d[] lines = new LineSegment2d[(flags == (TangentType.Inner | TangentType.Outer) && !overlapped) ? 4 : 2];

            if ((flags & TangentType.Outer) > 0)
            {
                if (arc.Radius == other.Radius)
                {
                    // With equal radii the outer tangents are parallel to the center line; adding
                    // normal carries each touch point onto the other circle.
                    Line2d line = new Line2d(arc.Center, normal.GetPerpendicularVector());
                    knownPts = arc.IntersectWith(line);

                    if (knownPts == null)
                        return null;

                    left = (knownPts[0] - arc.Center).GetNormal();

                    index1 = ((normal.X * left.Y) - normal.Y - left.X) > 0 ? 0 : 1;
                    index2 = index1 ^ 1;

                    lines[index1] = new LineSegment2d(knownPts[0], knownPts[0] + normal);
                    lines[index2] = new LineSegment2d(knownPts[1], knownPts[1] + normal);
                }
                else
                {
                    Point2d origin = arc.Radius < other.Radius ? other.Center : arc.Center;

                    // A circle of radius |r1 − r2| around the larger center is cut by the circle
                    // on the center-to-center diameter; the direction to each cut is the shared
                    // radial direction of one outer tangent.
                    sTempArc = new CircularArc2d(origin, Math.Abs(arc.Radius - other.Radius));
                    lTempArc = new CircularArc2d(arc.Center + normal / 2.0, disCenters / 2.0);

                    knownPts = sTempArc.IntersectWith(lTempArc);

                    if (knownPts == null)
                        return null;

                    left = (knownPts[0] - origin).GetNormal();
                    right = (knownPts[1] - origin).GetNormal();


                    index1 = ((normal.X * left.Y) - normal.Y - left.X) > 0 ? 0 : 1;
                    index2 = index1 ^ 1;

                    lines[index1] = new LineSegment2d(arc.Center + (left * arc.Radius), other.Center + (left * other.Radius));
                    lines[index2] = new LineSegment2d(arc.Center + (right * arc.Radius), other.Center + (right * other.Radius));
                }

            }

            if ((flags & TangentType.Inner) > 0 && !overlapped)
            {
                // The helper circle spans from arc.Center to the point that divides the center
                // line in ratio r1:r2; with r1 = r2 = 1 and centers 4 apart, the factor is 0.25
                // and the touch points fall at x = 0.5.
                double multipler = (arc.Radius / (arc.Radius + other.Radius)) / 2.0;
                sTempArc = new CircularArc2d(arc.Center + (normal * multipler), disCenters * multipler);
                knownPts = arc.IntersectWith(sTempArc);

                if (knownPts == null)
                    return null;

                left = (knownPts[0] - arc.Center).GetNormal();
                right = (knownPts[1] - arc.Center).GetNormal();

                index1 = ((normal.X * left.Y) - normal.Y - left.X) > 0 ? 2 : 3;
                index2 = index1 == 2 ? 3 : 2;

                // The other circle is touched on its opposite side, hence the negated direction.
                lines[index1] = new LineSegment2d(arc.Center + (left * arc.Radius), other.Center + (left.Negate() * other.Radius));
                lines[index2] = new LineSegment2d(arc.Center + (right * arc.Radius), other.Center + (right.Negate() * other.Radius));
            }

            return lines;
        }
    }
}
