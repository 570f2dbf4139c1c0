/*
 * Builds a closed rectangular outline around an MText and finds where a ray from a point meets a
 * polyline. CreatePolylineFrom centers a padded width × height box on the text location and
 * rotates it about that point. GetPointNearAtIntersectPolyAndDirection casts a long line along a
 * vector, collects where it crosses the polyline and keeps the nearest acceptable crossing.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using System;
using System.Linq;

namespace ZENVERO.Acad.Utils
{
    public static class PolylineUtils
    {

        public static Polyline CreatePolylineFrom(MText text, double anglRotate = 0, bool ignoreTextRotation = false, double textOffset = 0)
        {
            double height = text.ActualHeight;
            double width = text.ActualWidth;
            double rotation = text.Rotation;

            if (ignoreTextRotation)
            {
                rotation = 0;
            }

            Point3d pointComplete = text.Location;
            Polyline poly = new Polyline();
            // Each side is pushed out by textOffset/2; width 10, height 2 and offset 1 at (0,0)
            // give corners (±5.5, ±1.5), in the order bottom-left, top-left, top-right,
            // bottom-right.
            poly.AddVertexAt(poly.NumberOfVertices, new Point2d(pointComplete.X - width / 2 - textOffset / 2, pointComplete.Y - (height / 2) - textOffset / 2), 0, 0, 0);
            poly.AddVertexAt(poly.NumberOfVertices, new Point2d(pointComplete.X - width / 2 - textOffset / 2, pointComplete.Y + (height / 2) + textOffset / 2), 0, 0, 0);
            poly.AddVertexAt(poly.NumberOfVertices, new Point2d(pointComplete.X + width / 2 + textOffset / 2, pointComplete.Y + (height / 2) + textOffset / 2), 0, 0, 0);
            poly.AddVertexAt(poly.NumberOfVertices, new Point2d(pointComplete.X + width / 2 + textOffset / 2, pointComplete.Y - (height / 2) - textOffset / 2), 0, 0, 0);
            poly.Closed = true;

            // Both rotations turn about text.Location and add up: anglRotate is applied only when
            // it is non-zero and differs from the text rotation, and the text's own rotation
            // follows.
            if (anglRotate != 0 && anglRotate != rotation)
            {
                // rotate angle given in the param
                poly.TransformBy(Matrix3d.Rotation(anglRotate, Vector3d.ZAxis, text.Location));

            }
            if (rotation != 0)
            {
                // rotate the angle of the current text
                poly.TransformBy(Matrix3d.Rotation(rotation, Vector3d.ZAxis, text.Location));
            }

            return poly;
        }
        // getPoint at intersection if exist - or basePoint
        public static Point3d GetPointNearAtIntersectPolyAndDirection(this Polyline poly, Vector3d vect, Point3d PtBase)
        {
            Point3d intersectPointComplete = PtBase;
            double minDist = double.PositiveInfinity;
            // A segment 1,000,000 times the length of vect stands in for a ray, so crossings
            // beyond its end are not found.
            Line direction = new Line(PtBase, PtBase + vect * 1000000);

            Point3dCollection resultsIntersect = new Point3dCollection();

            poly.IntersectWith(direction, Intersect.OnBothOperands, resultsIntersect, IntPtr.Zero, IntPtr.Zero);
            direction.Dispose();


            // Flooring the parameter gives the index of the vertex that starts the segment holding
            // PtBase; the neighbour indices wrap around the vertex list.
            int vertexNb = (int)Math.Floor(poly.GetParameterAtPoint(PtBase));
            int vertexNbBef = vertexNb - 1;
            if (vertexNbBef < 0) vertexNbBef = poly.NumberOfVertices - 1;
            int vertexNbAft = vertexNb + 1;
            if (vertexNbAft >= poly.NumberOfVertices) vertexNbAft = 0;

            if (resultsIntersect.Count > 0)
            {
                foreach (Point3d item in resultsIntersect)
                {
                    // avoid points before and after PtBase
                    if (resultsIntersect.Count <= 2 && PtBase.DistanceTo(item) < minDist && !PtBase.IsEqualTo(item))
                    {
                        if (PtBase.DistanceTo(item) > 1)
                        {
                            minDist = PtBase.DistanceTo(item);
                            intersectPointComplete = item;
                        }
                    }
                    else if (resultsIntersect.Count > 2 && PtBase.DistanceTo(item) < minDist && !PtBase.IsEqualTo(item) && !item.IsEqualTo(poly.GetPoint3dAt(vertexNbBef)) && !item.IsEqualTo(poly.GetPoint3dAt(vertexNbAft)))
                    {
                        // With more crossings, the same rule applies, and crossings on the
                        // neighbouring vertices are also excluded.
                        if (PtBase.DistanceTo(item) > 1)
                        {
                            minDist = PtBase.DistanceTo(item);
                            intersectPointComplete = item;
                        }
                    }
                }
            }

            // PtBase itself comes back when no crossing qualifies.
            return intersectPointComplete;
        }


    }

}
