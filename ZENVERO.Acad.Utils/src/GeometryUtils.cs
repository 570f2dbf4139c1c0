/*
 * Geometry and unit helpers for AutoCAD drawings: unit conversion and unit guessing,
 * point-in-polyline and polyline-in-polyline tests, arc tessellation, merging polylines through
 * regions and rebuilding a polyline from a region, and building padded rectangular frames around
 * text and polylines. Metric conversions use the position of a unit in UnitTable as its power of
 * ten relative to the metre, and ImperialUnitTable turns inches and feet into metres before the
 * metric path runs. The frame path starts in GetTxtBoundingPts, which yields four text corners
 * with the baseline from the first to the fourth. That baseline sets the rotation GetPlBoundingPts
 * uses to pad polyline extents to a fixed width-to-height ratio plus a margin, and
 * CreatePngPolyline closes the four resulting corners into a polyline. Database entities are
 * opened through the caller's Transaction, and new entities are appended to model space inside it.
 */
namespace ZENVERO.Acad.Utils
{
    using System;
    using System.Collections.Generic;
    using System.Windows;
    using System.Linq;

    using Autodesk.AutoCAD.ApplicationServices.Core;
    using Autodesk.AutoCAD.DatabaseServices;
    using Autodesk.AutoCAD.Geometry;
    using P2 = Autodesk.AutoCAD.Geometry.Point2d;
    using P3 = Autodesk.AutoCAD.Geometry.Point3d;
    using V3 = Autodesk.AutoCAD.Geometry.Vector3d;
    using static Autodesk.AutoCAD.Geometry.Matrix3d;

    using ZENVERO.Models.Models;

    public static class GeometryUtils
    {
        /// <summary>
        /// Metres per imperial unit. FindUnit and the conversion methods walk it in insertion
        /// order, so Inches is always tried before Feet.
        /// </summary>
        public static readonly Dictionary<UnitsValue, double> ImperialUnitTable = new Dictionary<UnitsValue, double>()
        {
            { UnitsValue.Inches, 0.0254 },
            { UnitsValue.Feet, 0.3048 },
        };

        /// <summary>
        /// Metric units from smallest to largest. The conversion methods give each one offset =
        /// position - 3, so Millimeters is -3, Meters is 0 and Kilometers is +3, which is its power
        /// of ten relative to the metre. FindUnit indexes it as 3 - factor. Reordering or inserting
        /// entries changes every conversion.
        /// </summary>
        public static readonly UnitsValue[] UnitTable = new UnitsValue[]
        {
            UnitsValue.Millimeters,
            UnitsValue.Centimeters,
            UnitsValue.Decimeters,
            UnitsValue.Meters,
            UnitsValue.Dekameters,
            UnitsValue.Hectometers,
            UnitsValue.Kilometers,
        };

        /// <summary>
        /// Signed angle that turns vector (x1, y1) onto vector (x2, y2), positive
        /// counter-clockwise. Each vector's direction comes from Atan2 and the difference is then
        /// wrapped into [-π, π].
        /// </summary>
        public static double Angle2D(double x1, double y1, double x2, double y2)
        {
            double theta1 = Math.Atan2(y1, x1);
            double theta2 = Math.Atan2(y2, x2);
            double dtheta = theta2 - theta1;
            // Wrapping keeps the shorter turn. For example, theta1 = 170° and theta2 = -170° give
            // -340°, and one pass of the second loop brings that to +20°.
            while (dtheta > Math.PI)
                dtheta -= (Math.PI * 2.0);
            while (dtheta < -Math.PI)
                dtheta += (Math.PI * 2.0);
            return (dtheta);
        }
        /// <summary>
        /// Return a bulge value from an arc tessellation
        /// </summary>
        /// <param name="cv"></param>
        /// <param name="clockwise"></param>
        /// <returns></returns>
        private static double BulgeFromCurve(Curve cv, bool clockwise)
        {
            double bulge = 0.0; if (cv is Arc arc)
            {
                double start;
                // When the arc crosses angle zero, the start angle is moved back a full turn so
                // that end - start is the positive sweep. For example, start 3π/2 and end π/2
                // become start -π/2, which gives a sweep of π.
                if (arc.StartAngle > arc.EndAngle)
                    start = arc.StartAngle - (8.0 * Math.Atan(1.0));    // <- minus 360 degrees, in radians!
                else
                    start = arc.StartAngle;
                // The bulge is tan(sweep / 4), so a quarter arc gives about 0.414 and a half
                // circle gives 1. A curve that is not an Arc, such as a Line, keeps bulge 0 and so
                // becomes a straight segment.
                bulge = Math.Tan((arc.EndAngle - start) / 4.0);
                if (clockwise)  // Negate the bulge if we are clockwise
                    bulge = -bulge;
            }
            return bulge;
        }
        /// <summary>
        /// Removes from the list, in place, every polyline whose vertices all lie inside or on
        /// another polyline in the same list. The test is IsPolylineFullyInPolyline(inner, outer),
        /// so pl is the candidate for removal and pl2 is the container.
        /// </summary>
        public static void CleanIncludedPolyline(List<Polyline> polylines)
        {
            // Removals are collected first and applied after both loops, because removing from the
            // list while foreach enumerates it would throw.
            var plsToDel = new List<Polyline>();

            // check all polylines to know if they are not included
            foreach (var pl in polylines)
            {
                foreach (var pl2 in polylines)
                {
                    // One enclosing polyline is enough to flag pl, so the inner loop stops at the
                    // first match.
                    if (!pl.Equals(pl2) && IsPolylineFullyInPolyline(pl, pl2))
                    {
                        plsToDel.Add(pl);
                        break;
                    }
                }
            }

            // delete the poylines flaged above
            foreach (var pl in plsToDel)
            {
                polylines.Remove(pl);
            }
        }

        /// <summary>
        /// Convert the value in one of our supported units to a square unit
        /// </summary>
        /// <param name="value">A value in supported units</param>
        /// <param name="from">One of our supported units</param>
        /// <param name="to"></param>
        /// <returns></returns>
        public static double ConvertToSquareUnit(double value, UnitsValue from, UnitsValue to = UnitsValue.Meters)
        {
            // Area conversion. Each metric decade is applied twice. For example, 2 mm² to m² gives
            // 2 × (10^-3)² = 2e-6.
            return InnerConvertToSquareUnit(value, from, to, 1);
        }

        /// <summary>
        /// Convert the value in one of our supported units to any other supported unit
        /// </summary>
        /// <param name="value">A value in supported units</param>
        /// <param name="from">One of our supported units</param>
        /// <returns></returns>
        public static double ConvertToUnit(double value, UnitsValue from, UnitsValue to = UnitsValue.Meters)
        {
            // Length conversion. For example, 2500 Millimeters to Meters gives offsets -3 and 0,
            // so 2500 × 10^-3 = 2.5. Ten Feet gives 3.048 Meters.
            return InnerConvertToUnit(value, from, to, 1);
        }

        /// <summary>
        /// Straight-line distance between two System.Windows points, using only X and Y.
        /// </summary>
        public static double EuclideanDistance(Point p1, Point p2)
        {
            return Math.Sqrt(Math.Pow(p1.X - p2.X, 2) + Math.Pow(p1.Y - p2.Y, 2));
        }

        /// <summary>
        /// Returns the 4 points representing the rectangular boundary (in UCS coordinates)
        /// of the provided text entity.
        /// </summary>
        public static bool ExtractBounds(DBText txt, Point3dCollection pts)
        {
            // Skip any text without bounds
            if (!txt.Bounds.HasValue)
                return false;
            // Get the bounds for the object in DCS
            if (txt.Visible)
            {
                // We create a clone of our DBText and we
                // normalize many of its properties, so that
                // our API doesn't give us the eldritch abomination
                DBText txt2 = new DBText();
                // The copy sits at the origin with normal +Z and no rotation, so its Bounds are an
                // axis-aligned box in the text's own frame. Rotation, position and normal are
                // applied afterwards by hand.
                txt2.Normal = Vector3d.ZAxis;
                txt2.Position = Point3d.Origin;
                txt2.TextString = txt.TextString;
                txt2.TextStyleId = txt.TextStyleId;
                txt2.LineWeight = txt.LineWeight;
                txt2.Thickness = txt.Thickness;
                txt2.HorizontalMode = txt.HorizontalMode;
                txt2.VerticalMode = txt.VerticalMode;
                // A width factor close to zero is replaced by 1, so the measured box keeps a
                // usable width.
                if (Math.Abs(txt.WidthFactor) < 0.01)
                {
                    txt2.WidthFactor = 1;
                }
                else
                {
                    txt2.WidthFactor = txt.WidthFactor;
                };
                // Text with a height close to zero produces no corners, and the method reports
                // failure.
                if (Math.Abs(txt.Height) < 0.01)
                {
                    return false;
                }
                else
                {
                    txt2.Height = txt.Height;
                };
                txt2.IsMirroredInX = txt.IsMirroredInX;
                txt2.IsMirroredInY = txt.IsMirroredInY;
                txt2.Oblique = txt.Oblique;
                // Only the copy's maximum point is used. The rectangle runs from the copy's origin
                // to that point, with corners in the order lower-left, upper-left, upper-right,
                // lower-right.
                if (txt2.Bounds.HasValue)
                {
                    Point3d max = txt2.Bounds.Value.MaxPoint;
                    P2[] bPts = new P2[] { P2.Origin, new P2(0, max.Y), new P2(max.X, max.Y), new P2(max.X, 0) };
                    // Each corner is turned by the text rotation about the origin, then mapped
                    // onto the plane through the text position with the text normal. Points are
                    // appended to pts, so callers that check for exactly four points must pass an
                    // empty collection.
                    Plane plane = new Plane(txt.Position, txt.Normal);
                    foreach (P2 pt in bPts)
                        pts.Add(plane.EvaluatePoint(pt.RotateBy(txt.Rotation, P2.Origin)));
                    return true;
                }
                return false;
            }
            return false;
        }

        /// <summary>
        /// We deduce the current unit used by the drawing.
        /// We use the length of the bounding box of the drawing, and find a unit that would output a sane number
        /// between the specified range, and without a factor of ten greater than ±3 of the base unit specified.
        /// </summary>
        /// <param name="length">The length of the drawing</param>
        /// <param name="lowerBound">We look for a sane number between this and the upper bound</param>
        /// <param name="upperBound">We look for a sane number between this and the lower bound</param>
        /// <returns>What units could be addequate for converting the drawing units to millimeters</returns>
        public static UnitsValue FindUnit(double length, double lowerBound, double upperBound)
        {
            // The power of ten nearest to length, and the mantissa left after dividing it out,
            // which lies in about [0.32, 3.16). For example, length 45 gives log10 1.65, so factor
            // 2 and mantissa 0.45. Length 4500 gives factor 4 and mantissa 0.45.
            int factor = (int)Math.Round(Math.Log10(length), 0);
            double beingCounted = length * Math.Pow(10, -factor);
            if (beingCounted < lowerBound || beingCounted > upperBound)
            {
                // We go through the Imperial Units table
                foreach (var item in ImperialUnitTable)
                {
                    // The imperial test multiplies both bounds by 1/0.0254 or 1/0.3048. Entries
                    // are tried in dictionary order, Inches before Feet, and the first one that
                    // passes wins.
                    if (length > lowerBound / (item.Value) && length < upperBound / (item.Value))
                        return item.Key;
                }
                return UnitsValue.Undefined;
            }

            // Only decades from 10^-3 to 10^3 map to a metric unit, so length 4500 (factor 4)
            // returns Undefined.
            if (Math.Abs(factor) > 3)
                return UnitsValue.Undefined;

            // Factor 3 picks Millimeters, 0 picks Meters and -3 picks Kilometers. With length 45
            // (factor 2), this returns UnitTable[1], which is Centimeters.
            return UnitTable[3 - factor];
        }

        /// <summary>
        /// Returns the angle between 2 points in radians
        /// </summary>
        public static double GetAngleFromPoints(Point3d firPnt, Point3d secPnt)
        {
            double angle;
            // Angle of the direction from firPnt to secPnt, in [0, 2π). An X difference below 0.01
            // counts as vertical, which avoids a division by nearly zero. Equal Y values in that
            // case fall to 3π/2.
            if (Math.Abs(firPnt.X - secPnt.X) < 0.01)
            {
                angle = firPnt.Y < secPnt.Y ? Math.PI / 2 : 3 * Math.PI / 2;
            }
            else
            {
                // Atan gives only (-π/2, π/2). A direction pointing left gets π added, and a
                // negative angle pointing right gets 2π added. For example, from (0,0) to (-1,-1),
                // atan(1) = π/4, which becomes 5π/4.
                angle = Math.Atan((secPnt.Y - firPnt.Y) / (secPnt.X - firPnt.X));
                if (firPnt.X > secPnt.X)
                {
                    angle = Math.PI + angle;
                }
                else if (angle < 0)
                {
                    angle = Math.PI * 2 + angle;
                }
            }
            return angle;
        }

        /// <summary>
        /// Returns the X and Y of each vertex of a lightweight, 2D or 3D polyline as System.Windows
        /// points. Any other object gives an empty list.
        /// </summary>
        public static List<Point> GetPolylinePoints(Transaction transaction, ObjectId id, Matrix3d ucsMatrix3D)
        {
            DBObject obdata = transaction.GetObject(id, OpenMode.ForRead);
            Polyline plLight = obdata as Polyline;
            Polyline2d poly2d = obdata as Polyline2d;
            Polyline3d poly3d = obdata as Polyline3d;

            var points = new List<Point>();
            if (plLight != null)
            {
                // Arc segments of a lightweight polyline are first split into chords by Tesselate.
                // Only this branch applies ucsMatrix3D; the 2D and 3D branches use vertex
                // positions as stored.
                var pl = Tesselate(plLight);
                for (int numVertex = 0; numVertex < pl.NumberOfVertices; ++numVertex)
                {
                    var ptMcs = pl.GetPoint3dAt(numVertex).TransformBy(ucsMatrix3D);
                    points.Add(new Point(ptMcs.X, ptMcs.Y));
                }
                // The tessellated polyline is a new object outside the database, so it is disposed
                // here once read.
                pl.Dispose();
            }
            else if (poly2d != null)
            {
                // Enumerating a Polyline2d or Polyline3d yields vertex ObjectIds, and each vertex
                // is opened through the same transaction.
                foreach (ObjectId vId in poly2d)
                {
                    var vertex = (Vertex2d)transaction.GetObject(vId, OpenMode.ForRead);
                    var ptMcs = new Point(vertex.Position.X, vertex.Position.Y);
                    points.Add(ptMcs);
                }
            }
            else if (poly3d != null)
            {
                foreach (ObjectId vId in poly3d)
                {
                    var vertex = (PolylineVertex3d)transaction.GetObject(vId, OpenMode.ForRead);
                    var ptMcs = new Point(vertex.Position.X, vertex.Position.Y);
                    points.Add(ptMcs);
                }
            }

            return points;
        }

        /// <summary>
        /// Fills pts with four text corners (lower-left, upper-left, upper-right, lower-right) and
        /// sets normal to the text's normal. It returns false for any entity that is neither MText
        /// nor DBText. The result is true only when pts holds exactly four points, so pts must be
        /// empty on entry.
        /// </summary>
        public static bool GetTxtBoundingPts(ObjectId txtId, Transaction tr, Point3dCollection pts, out Vector3d normal)
        {
            normal = Vector3d.ZAxis;

            using (var ent = tr.GetObject(txtId, OpenMode.ForRead))
            {
                if (ent is MText txtMtx)
                {
                    var rot = txtMtx.Rotation;
                    var point = txtMtx.Location;

                    // put the mtext horizontal for calc
                    txtMtx.UpgradeOpen();
                    // The MText is opened for write and rotated about its location back to zero
                    // rotation before measuring.
                    txtMtx.TransformBy(Rotation(-rot, Vector3d.ZAxis, point));

                    var boundary = txtMtx.GetBoundingPoints();

                    // put back the mtext
                    txtMtx.TransformBy(Rotation(rot, Vector3d.ZAxis, point));

                    // The rotation is undone before this check, so the entity is not left rotated
                    // even when no bounding points come back.
                    if (boundary is null)
                        return false;

                    // The MText corners are re-ordered so that index 0 is lower-left and index 3
                    // is lower-right. That is the order ExtractBounds gives for DBText, which lets
                    // pts[3] - pts[0] serve as the baseline for both text types.
                    pts.Add(boundary[2]);
                    pts.Add(boundary[0]);
                    pts.Add(boundary[1]);
                    pts.Add(boundary[3]);

                    normal = txtMtx.Normal;

                    return pts.Count == 4;
                }
                else if (ent is DBText txtDb)
                {
                    if (!ExtractBounds(txtDb, pts)) return false;
                    normal = txtDb.Normal;

                    return pts.Count == 4;
                }
            }

            return false;
        }

        /// <summary>
        /// Convert the value in one of our supported units to a square unit
        /// </summary>
        /// <param name="value">A value in supported units</param>
        /// <param name="from">One of our supported units</param>
        /// <param name="to"></param>
        /// <returns></returns>
        private static double InnerConvertToSquareUnit(double value, UnitsValue from, UnitsValue to, int factor)
        {
            // int.MinValue marks "not found", because 0 is a valid offset (Meters).
            int fromIndex = int.MinValue, toIndex = int.MinValue;
            int offset = -3;
            foreach (var table in UnitTable)
            {
                if (table == from)
                    fromIndex = offset;
                if (table == to)
                    toIndex = offset;

                offset += 1;
            }

            // Both units are metric, so one power of ten covers the decade gap, and it is squared
            // for area. For example, Centimeters (-2) to Meters (0) gives 10^-2, squared to 10^-4.
            if (fromIndex != int.MinValue && toIndex != int.MinValue)
            {
                // Found an exact match for metric units
                var value2 = (double)(fromIndex - toIndex) * factor;
                // factor multiplies the decade gap. Both public wrappers pass 1.
                var unit = Math.Pow(10.0, value2);
                return value * unit * unit;
            }
            // We go through the Imperial Units table
            foreach (var item in ImperialUnitTable)
            {
                if (from == item.Key)
                {
                    // An imperial value is first turned into metres, then the conversion runs
                    // again from Meters. The length factor is applied twice because this is an
                    // area. An imperial target unit never matches the metric table, so it reaches
                    // the throw.
                    return InnerConvertToSquareUnit(value * item.Value * item.Value, UnitsValue.Meters, to, factor);
                }
            }
            throw new Exception(string.Format("Unit {0} not found", fromIndex == int.MinValue ? from : to));
        }

        /// <summary>
        /// Convert the value in one of our supported units to any other supported unit
        /// </summary>
        /// <param name="value">A value in supported units</param>
        /// <param name="from">One of our supported units</param>
        /// <returns></returns>
        private static double InnerConvertToUnit(double value, UnitsValue from, UnitsValue to, int factor)
        {
            // Same offset scan as the area version: Millimeters is -3 up to Kilometers at +3, and
            // int.MinValue marks a unit that was not found.
            int fromIndex = int.MinValue, toIndex = int.MinValue;
            int offset = -3;
            foreach (var table in UnitTable)
            {
                if (table == from)
                    fromIndex = offset;
                if (table == to)
                    toIndex = offset;

                offset += 1;
            }

            // Both units are metric, so the value is scaled by 10^(fromIndex - toIndex). For
            // example, Kilometers (3) to Meters (0) multiplies by 1000.
            if (fromIndex != int.MinValue && toIndex != int.MinValue)
            {
                // Found an exact match for metric units
                return value * Math.Pow(10.0, (fromIndex - toIndex) * factor);
            }
            // We go through the Imperial Units table
            foreach (var item in ImperialUnitTable)
            {
                if (from == item.Key)
                {
                    // An imperial source is turned into metres and converted again from Meters. An
                    // imperial target is not in UnitTable, so it falls through to the throw.
                    return InnerConvertToUnit(value * item.Value, UnitsValue.Meters, to, factor);
                }
            }

            throw new Exception(string.Format("Unit {0} not found", fromIndex == int.MinValue ? from : to));
        }
              
        /// <summary>
        /// Winding-angle test. The signed angles that each edge subtends at the point add up to
        /// about ±2π for a point inside and about 0 for a point outside, and π is the cut-off. Only
        /// vertices are used, so arc bulges count as straight chords. A polyline with no vertices
        /// gives 0 and therefore false.
        /// </summary>
        public static bool IsPointInPolyline(this Polyline pl, Point3d point)
        {
            int count = pl.NumberOfVertices;

            double angleSum = 0;
            List<Point2d> vertices = new List<Point2d>();
            for(int i = 0; i < count; i++)
            {
                vertices.Add(pl.GetPoint2dAt(i));
            }

            // The modulo always joins the last vertex back to the first, whether or not the
            // polyline is marked Closed.
            for (int i=0; i<count; i++)
            {
                double x1 = vertices[i].X - point.X;
                double y1 = vertices[i].Y - point.Y;

                double x2 = vertices[(i + 1) % count].X - point.X;
                double y2 = vertices[(i + 1) % count].Y - point.Y;

                angleSum += Angle2D(x1, y1, x2, y2);
            }

            // For a square around the point, the four edges each add π/2, which gives 2π and so
            // true.
            return (Math.Abs(angleSum) >= Math.PI);
        }

        /// <summary>
        /// True when every vertex of zonePl lies on testPl or inside it by the winding test. The
        /// argument order means zonePl is the inner shape. A zonePl with no vertices returns true.
        /// </summary>
        public static bool IsPolylineFullyInPolyline(Polyline zonePl, Polyline testPl)
        {
            for (int iZone = 0; iZone < zonePl.NumberOfVertices; ++iZone)
            {
                Point3d ptZone = zonePl.GetPoint3dAt(iZone);

                // A vertex lying on testPl's outline, where the closest point equals the vertex
                // within the default tolerance, counts as inside. The winding sum is unreliable
                // for points on the boundary.
                if (testPl.GetClosestPointTo(ptZone, false).IsEqualTo(ptZone)) continue;

                bool bIsIn = IsPointInPolyline(testPl, ptZone);

                if (!bIsIn)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// With full, every vertex of zonePl must pass the winding test, and unlike
        /// IsPolylineFullyInPolyline there is no allowance for vertices on the outline. Without
        /// full, one vertex inside is enough.
        /// </summary>
        public static bool IsPolylineInPolyline(Polyline zonePl, Polyline testPl, bool full = true)
        {
            int nbInside = 0;
            for (int iZone = 0; iZone < zonePl.NumberOfVertices; ++iZone)
            {
                Point3d ptZone = zonePl.GetPoint3dAt(iZone);
                bool bIsIn = IsPointInPolyline(testPl, ptZone);
                // In full mode the first vertex outside ends the check.
                if (!bIsIn && full)
                {
                    return false;
                }

                if (bIsIn)
                    nbInside += 1;
            }

            // nbInside counts the vertices found inside testPl. When none are inside, this
            // method returns false.
            if (nbInside == 0)
                return false;

            return true;
        }

        /// <summary>
        /// Unites the given closed polylines into a single region, appends that region to model
        /// space, erases the source polylines, and returns the result of
        /// DrawingUtils.CreateRegionPolylines for the merged region. An empty list returns null.
        /// </summary>
        public static List<Polyline> MergePolylines(Transaction transaction, BlockTableRecord modelBtr, List<Polyline> polylines)
        {
            var plDbObjectCollections = new DBObjectCollection();

            foreach(var polyline in polylines)
            {               
                plDbObjectCollections.Add(polyline);
            }

            if (plDbObjectCollections.Count == 0)
                return null;

            try
            {
                // CreateFromCurves builds a region from each closed loop in the collection. The
                // regions are new objects outside the database.
                var col = Region.CreateFromCurves(plDbObjectCollections);

                var region1 = col[0] as Region;

                if (region1 is null)
                    return null;

                // The inverse of PlaneToWorld moves each region from its own plane into the world
                // XY plane before the regions are united.
                region1.TransformBy(Matrix3d.PlaneToWorld(region1.Normal).Inverse());
                region1.Layer = polylines[0].Layer;

                for (int iReg = 1; iReg < col.Count; ++iReg)
                {
                    var region2 = col[iReg] as Region;

                    if (Equals(region2, null))
                        continue;

                    var mat = Matrix3d.PlaneToWorld(region2.Normal);

                    region2.TransformBy(mat.Inverse());

                    // BoolUnite merges region2 into region1, so region2 is disposed straight
                    // after.
                    region1.BooleanOperation(BooleanOperationType.BoolUnite, region2);

                    region2.Dispose();
                }

                // AppendEntity is called without upgrading, so modelBtr must already be open for
                // write.
                modelBtr.AppendEntity(region1);
                transaction.AddNewlyCreatedDBObject(region1, true);

                // Polylines opened for read are upgraded only long enough to erase them, then
                // returned to their previous open mode.
                foreach(var polyline in polylines)
                {
                    var upgraded = !polyline.IsWriteEnabled;
                    if (upgraded) polyline.UpgradeOpen();
                    polyline.Erase();
                    if (upgraded) polyline.DowngradeOpen();
                }

                return DrawingUtils.CreateRegionPolylines(transaction,modelBtr, region1, true);
            }
            catch
            {
                // Any exception from the region steps returns the input list.
                return polylines;
            }
            
        }

        /// <summary>
        /// Maps point into a 0-to-1 frame anchored at anchor with the given size, with Y flipped so
        /// 0 is the top edge. For example, anchor (10,20), size 100×50 and point (60,45) give (0.5,
        /// 0.5), and point (10,70) gives Y = 0. A near-zero width or height gives 0 on that axis.
        /// </summary>
        public static Point PointRelativeTo(Point point, Point anchor, Size size)
        {
            return new Point(
                Math.Abs(size.Width) > 0.000001 ? (point.X - anchor.X) / size.Width : 0.0,
                Math.Abs(size.Height) > 0.000001 ? 1.0 - (point.Y - anchor.Y) / size.Height : 0.0
                );
        }

        /// <summary>
        /// Rebuilds the outline of a region as a closed lightweight polyline in model space by
        /// chaining its exploded curves end to end. It returns true once the polyline is added, and
        /// false for a null region, a first exploded item that is not a curve, or a chain that
        /// cannot be completed.
        /// </summary>
        public static bool RegionToPolyline(Database database, Transaction transaction, Region reg)
        {
            BlockTable blockTable = (BlockTable)transaction.GetObject(database.BlockTableId, OpenMode.ForRead);
            BlockTableRecord modelSpace = (BlockTableRecord)transaction.GetObject(
               blockTable[BlockTableRecord.ModelSpace],
               OpenMode.ForRead);
            if (reg != null)
            {
                DBObjectCollection dBObjectCollection = new DBObjectCollection();
                // Explode fills the collection with the region's boundary pieces.
                reg.Explode(dBObjectCollection);
                // Vertices are built as 2D coordinates in a plane through the world origin with
                // the region's normal, and the transform at the end lifts the finished polyline
                // back onto that plane.
                Plane plane = new Plane(new Point3d(0.0, 0.0, 0.0), reg.Normal);
                Polyline line = new Polyline();
                line.SetPropertiesFrom(reg);
                Curve item = dBObjectCollection[0] as Curve;
                if (item == null)
                {
                    return false;
                }
                // The first curve gives the first two vertices. Its bulge is stored on the first
                // vertex, in the curve's own direction.
                line.AddVertexAt(line.NumberOfVertices, item.StartPoint.Convert2d(plane), BulgeFromCurve(item, false), 0.0, 0.0);
                line.AddVertexAt(line.NumberOfVertices, item.EndPoint.Convert2d(plane), 0.0, 0.0, 0.0);
                dBObjectCollection.Remove(item);
                Point3d endPoint = item.EndPoint;
                item.Dispose();
                // num starts one above the count, so the loop runs at least once. After that it
                // stops as soon as a pass removes nothing, because the count is no longer below
                // num.
                int num = dBObjectCollection.Count + 1;
                // Each pass looks for one curve that touches the current end point, appends its
                // far end, and removes it.
                while ((dBObjectCollection.Count > 0) && (dBObjectCollection.Count < num))
                {
                    num = dBObjectCollection.Count;
                    foreach (Curve curve3 in dBObjectCollection)
                    {
                        // A curve can touch the chain at either end.
                        if ((curve3.StartPoint == endPoint) || (curve3.EndPoint == endPoint))
                        {
                            // The bulge goes on the last vertex, which starts this segment. When
                            // the curve's EndPoint is the one that touches, the arc is walked
                            // backwards and BulgeFromCurve negates it.
                            double bulge = BulgeFromCurve(curve3, curve3.EndPoint == endPoint);
                            line.SetBulgeAt(line.NumberOfVertices - 1, bulge);
                            if (curve3.StartPoint == endPoint)
                            {
                                endPoint = curve3.EndPoint;
                            }
                            else
                            {
                                endPoint = curve3.StartPoint;
                            }
                            line.AddVertexAt(line.NumberOfVertices, endPoint.Convert2d(plane), 0.0, 0.0, 0.0);
                            dBObjectCollection.Remove(curve3);
                            curve3.Dispose();
                            break;
                        }
                    }
                }
                // Curves left over, with no progress on the last pass, mean the outline did not
                // form one chain. The partly built polyline is discarded and the method returns
                // false.
                if (dBObjectCollection.Count >= num)
                {
                    line.Dispose();
                }
                else
                {
                    // SetPropertiesFrom has already copied the region's layer and display
                    // properties. Model space is upgraded here because it was opened for read at
                    // the start.
                    line.TransformBy(Matrix3d.PlaneToWorld(plane));
                    line.Closed = true;
                    modelSpace.UpgradeOpen();
                    modelSpace.AppendEntity(line);
                    transaction.AddNewlyCreatedDBObject(line, true);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Rotates point counter-clockwise about centerPoint by angle radians. For example, (1,0)
        /// about the origin by π/2 gives (0,1). An angle below 1e-6 returns an unchanged copy.
        /// </summary>
        public static Point RotatePoint(Point point, Point centerPoint, double angle)
        {
            // Near-zero angles skip the trigonometry and return an exact copy.
            if (Math.Abs(angle) < 0.000001)
                return new Point(point.X, point.Y);

            Point toReturn = new Point();
            toReturn.X = Math.Cos(angle) * (point.X - centerPoint.X) - Math.Sin(angle) * (point.Y - centerPoint.Y) + centerPoint.X;
            toReturn.Y = Math.Sin(angle) * (point.X - centerPoint.X) + Math.Cos(angle) * (point.Y - centerPoint.Y) + centerPoint.Y;

            return toReturn;
        }
        
        /// <summary>
        /// Builds a new polyline, outside the database, with every vertex bulge of magnitude above
        /// 0.01 replaced by sampled points along that arc. Other vertices are copied with bulge 0,
        /// so the result holds only straight segments. The caller owns and disposes the result.
        /// </summary>
        public static Polyline Tesselate(Polyline polyline)
        {         
            Polyline toReturn = new Polyline();

            int ind2 = 0;

            // VIEWSIZE is the height of the current view in drawing units, so the sampling density
            // follows the zoom level.
            double viewsize = Convert.ToDouble(Autodesk.AutoCAD.ApplicationServices.Core.Application.GetSystemVariable("VIEWSIZE"));

            for (int ind = 0; ind < polyline.NumberOfVertices; ind++)
            {
                try
                {
                    // A vertex whose processing throws is skipped, and building continues with the
                    // next vertex.
                    if (Math.Abs(polyline.GetBulgeAt(ind)) > 0.01)
                    {
                        // Segment is arc. Tessellate.
                        Point2d[] points = Tesselate(polyline.GetArcSegment2dAt(ind), viewsize);
                        // Get points from tessellated arcs
                        for (int i = 0; i < points.Length; i++)
                        {
                            toReturn.AddVertexAt(ind2++, points[i], 0, 0, 0);
                        }
                    }
                    else
                    {
                        // Else add existing point
                        var point = polyline.GetPoint2dAt(ind);
                        toReturn.AddVertexAt(ind2++, point, 0, 0, 0);
                    }
                }
                catch
                { }
            }
            
            return toReturn;
        }

        private static Point2d[] Tesselate(CircularArc2d arc, double vsize)
        {
            double fDx;
            // Sweep of the arc segment. When the end angle is not past the start, the sweep wraps
            // through zero. For example, start 3π/2 and end π/2 give π/2 + π/2 = π.
            if (arc.EndAngle > arc.StartAngle)
            {
                fDx = arc.EndAngle - arc.StartAngle;
            }
            else
            {
                fDx = arc.EndAngle + (2 * Math.PI - arc.StartAngle);
            }

            // The viewport size is multiplied by 0.02 to get a reasonable
            // tessellation step instead of a ridiculously high number of tessellations.

            double calc = vsize / 50;

            // Calculate number of tesselations to get a nice approximation
            int ndiv = 1 + (int)Math.Truncate(fDx * arc.Radius / calc);
            // ndiv is 1 plus the number of whole steps of vsize/50 in the arc length. With vsize
            // 100 (step 2), radius 1 and sweep π/2, the length 1.57 gives ndiv 1 and only the two
            // end points. With radius 5, the length 7.85 gives ndiv 4, which is raised to 10.
            if (ndiv == 1)
            {
                return new Point2d[] { arc.StartPoint, arc.EndPoint };
            }
            // make sure we have at least 10 sides
            if (ndiv < 10)
            {
                // number of tesselations 
                ndiv = 10;
            }
            return arc.GetSamplePoints(ndiv);
        }             

        /// <summary>
        /// Builds a closed four-vertex polyline, outside the database, that frames the polylines in
        /// pls and is aligned with the text's baseline. It returns null when the text corners
        /// cannot be found. With bIsRep, every polyline in pls contributes through the
        /// ObjectIdCollection overload; otherwise only pls[0] is used, with percentMargin.
        /// </summary>
        public static Polyline CreatePngPolyline(Transaction tr, ObjectId txtId, ObjectIdCollection pls,bool bIsRep, Zone zone, double percentMargin)
        {                    
            var textPts = new Point3dCollection();
            if (!GetTxtBoundingPts(txtId, tr, textPts, out var normal))
                return null;

            var bbPts = new Point3dCollection();

            if (bIsRep)
            {
                // textPts[3] - textPts[0] is the text baseline, running from lower-left to
                // lower-right, so the frame is aligned with the text direction.
                GetPlBoundingPts(tr, pls, textPts[3] - textPts[0], bbPts, 0);
            }
            else
            {
                // Disposing the object here closes the opened object.
                using (var pl = tr.GetObject(pls[0], OpenMode.ForRead) as Polyline)
                {
                    GetPlBoundingPts(tr, pl, textPts[3] - textPts[0], bbPts, zone, percentMargin);
                }
            }

            var polyline = new Polyline()
            {
                Normal = normal
            };

            // Corners are converted to 2D in a plane with the text normal, to match the polyline's
            // Normal.
            var plane = new Plane(Point3d.Origin, normal);

            polyline.AddVertexAt(polyline.NumberOfVertices, bbPts[0].Convert2d(plane), 0, 0, 0);
            polyline.AddVertexAt(polyline.NumberOfVertices, bbPts[1].Convert2d(plane), 0, 0, 0);
            polyline.AddVertexAt(polyline.NumberOfVertices, bbPts[2].Convert2d(plane), 0, 0, 0);
            polyline.AddVertexAt(polyline.NumberOfVertices, bbPts[3].Convert2d(plane), 0, 0, 0);
            polyline.Closed = true;

            return polyline;
        }

        /// <summary>
        /// Appends to pts four corners (lower-left, upper-left, upper-right, lower-right in the
        /// rotated frame) of a box around polyline. The box is aligned with baseVec, padded to a
        /// fixed width-to-height ratio and then scaled by percentMargin. It returns false for a
        /// null polyline or missing bounds.
        /// </summary>
        public static bool GetPlBoundingPts(Transaction tr, Polyline polyline, Vector3d baseVec, Point3dCollection pts, Zone zone, double percentMargin)
        {
            if (polyline is null)
                return false;

            // rotation is the angle of baseVec within the polyline's plane. Undoing it makes the
            // baseline horizontal, so the bounds taken afterwards are aligned with the text.
            var rotation = baseVec.AngleOnPlane(new Plane(Point3d.Origin, polyline.Normal));

            var mat = WorldToPlane(polyline.Normal);
            var pl2d = (Polyline)polyline.Clone();
            // The work is done on a clone, flattened to XY and then rotated, so the database
            // polyline is never changed.
            pl2d.TransformBy(mat);

            // mat2 undoes the baseline angle about the origin, and its inverse is used later to
            // return the minimum corner to world space.
            var mat2 = Rotation(-rotation, Vector3d.ZAxis, Point3d.Origin);
            pl2d.TransformBy(mat2);

            var boundary = pl2d.Bounds;
            pl2d.Dispose();
            if (!boundary.HasValue)
                return false;

            Point3d minExt = boundary.Value.MinPoint;
            Point3d maxExt = boundary.Value.MaxPoint;
            Point3d minMaxDel = new Point3d((maxExt - minExt).ToArray());

            double xPlus = 0.0;
            double yPlus = 0.0;
            double factAR = 1.16006600660066;

            var invFactAr = 0.8620199146514936;

            // A box at least factAR times as wide as it is high gets its height padded. For
            // example, 116×50: the target height is 116 × 0.862 = 100, so yPlus = 25 and xPlus is
            // about 0.
            if (minMaxDel.Y * factAR <= minMaxDel.X)
            {
                var targetLength = minMaxDel.X * invFactAr;
                yPlus = (targetLength - minMaxDel.Y) / 2;
                xPlus = (targetLength / invFactAr - minMaxDel.X) / 2;
            }
            else if (minMaxDel.X * invFactAr <= minMaxDel.Y)
            {
                // A narrower box gets its width padded. For example, 50×100: the target width is
                // 116, so xPlus = 33 and yPlus is about 0. Either way the padded box ends up
                // factAR times as wide as it is high.
                var targetLength = minMaxDel.Y * factAR;
                xPlus = (targetLength - minMaxDel.X) / 2;
                yPlus = (targetLength / factAR - minMaxDel.Y) / 2;
            }

            var commonX = minMaxDel.X + 2 * xPlus;
            var commonY = minMaxDel.Y + 2 * yPlus;

            double percentX = commonX * percentMargin;
            double percentY = commonY * percentMargin;

            // percentMargin scales the padded size evenly on both sides. With 1.1 and 116×100,
            // xPlus grows by 5.8 and yPlus by 5. A value of 1 adds nothing, and a value below 1
            // shrinks the box.
            xPlus += (percentX - commonX) / 2f;
            yPlus += (percentY - commonY) / 2f;

            // Corners are relative to the minimum corner of the rotated bounds, with padding
            // reaching below and left of it.
            P2[] bPts = new P2[] {new P2(-xPlus, -yPlus), new P2(-xPlus, minMaxDel.Y + yPlus),
                                       new P2(minMaxDel.X + xPlus, minMaxDel.Y + yPlus), new P2(minMaxDel.X + xPlus, -yPlus)};
            // The minimum corner is taken back through the inverse rotation and the inverse
            // flattening, in the reverse order of how they were applied.
            minExt = minExt.TransformBy(mat2.Inverse());
            minExt = minExt.TransformBy(mat.Inverse());

            var plane = new Plane(minExt, polyline.Normal);
            // Each corner is turned by the baseline angle and placed on the polyline's plane at
            // that corner.
            foreach (P2 pt in bPts)
                pts.Add(plane.EvaluatePoint(pt.RotateBy(rotation, P2.Origin)));            

            return true;
        }

        /// <summary>
        /// Same kind of frame as the single-polyline overload, but over the combined extents of
        /// every Polyline in ids. Other object types are skipped. Padding and margin come from
        /// SubGetPlBoundingPts, with customFactor able to replace the default ratio.
        /// </summary>
        public static bool GetPlBoundingPts(Transaction tr, ObjectIdCollection ids, Vector3d baseVec, Point3dCollection pts,double customFactor = 0)
        {
            double rotation = 0;
            bool firstTime = true;
            Matrix3d mat = Matrix3d.Identity;
            Matrix3d mat2 = Matrix3d.Identity;
            Vector3d normal = Vector3d.ZAxis;

            Extents3d ext = new Extents3d();

            foreach (ObjectId id in ids)
            {
                if (!(tr.GetObject(id, OpenMode.ForRead) is Polyline pl))
                    continue;

                // The normal, baseline angle and both transforms are fixed by the first polyline
                // found, and later polylines are measured in that same frame.
                if (firstTime)
                {
                    normal = pl.Normal;
                    rotation = baseVec.AngleOnPlane(new Plane(Point3d.Origin, normal));
                    mat = WorldToPlane(normal);
                    mat2 = Rotation(-rotation, Vector3d.ZAxis, Point3d.Origin);                   
                   
                    firstTime = false;
                }

                // Each polyline is cloned, flattened and rotated, so only copies are transformed.
                // Each copy's bounds are added to the running extents.
                var pl2d = (Polyline)pl.Clone();
                pl2d.TransformBy(mat);
                pl2d.TransformBy(mat2);

                var boundary = pl2d.Bounds;
                pl2d.Dispose();

                if (boundary.HasValue)
                {
                    ext.AddExtents(boundary.Value);
                }               
            }

            // The combined minimum and maximum points are still in the flattened, rotated frame
            // that mat and mat2 define, and SubGetPlBoundingPts maps them back.
            return SubGetPlBoundingPts(tr, ext.MinPoint, ext.MaxPoint, mat, mat2, rotation, normal, pts,customFactor);
        }

        /// <summary>
        /// Pads the rotated extents from minExt to maxExt to a width-to-height ratio of factAR,
        /// widens them by a fixed 10% margin, and appends the four corners, taken back to world
        /// space through mat2, mat, rotation and normal. It always returns true.
        /// </summary>
        public static bool SubGetPlBoundingPts(Transaction tr, Point3d minExt, Point3d maxExt, Matrix3d mat,Matrix3d mat2, double rotation, Vector3d normal, Point3dCollection pts, double customFactor = 0)
        {
            Point3d minMaxDel = new Point3d((maxExt - minExt).ToArray());

            double xPlus = 0.0;
            double yPlus = 0.0;

            // A customFactor of 0 selects the default ratio.
            double factAR = customFactor == 0 ? 1.16006600660066 : customFactor;

            // A wide box keeps its width unless it is narrower than factAR times its height. For
            // example, 116×50 gives yPlus = (100 - 50) / 2 = 25. A square 100×100 is widened to
            // 116 (xPlus = 8), and its height needs no padding.
            if (minMaxDel.X >= minMaxDel.Y)
            {
                double targetX = minMaxDel.X;
                if (minMaxDel.X / minMaxDel.Y < factAR)
                {
                    targetX = minMaxDel.Y * factAR;
                    xPlus = (targetX - minMaxDel.X) / 2f;
                }
                yPlus = ((targetX / factAR) - minMaxDel.Y) / 2f;
            }
            else
            {
                // A box taller than it is wide only gets wider, to factAR times its height. For
                // example, 50×100 gives xPlus = 33.
                xPlus = ((minMaxDel.Y * factAR) - minMaxDel.X) / 2f;
            }
            // The fixed margin grows the padded width and height by 10%, half of it on each side.
            var textKeepArea = 1.1;
            var commonX = minMaxDel.X + 2 * xPlus;
            var commonY = minMaxDel.Y + 2 * yPlus;

            double X = commonX * textKeepArea;
            double Y = commonY * textKeepArea;

            xPlus += (X - commonX) / 2f;
            yPlus += (Y - commonY) / 2f;

            

            // Corner order matches the single-polyline overload: lower-left, upper-left,
            // upper-right, lower-right, relative to minExt before the rotation is applied.
            P2[] bPts = new P2[] {new P2(-xPlus, -yPlus), new P2(-xPlus, minMaxDel.Y + yPlus),
                                       new P2(minMaxDel.X + xPlus, minMaxDel.Y + yPlus), new P2(minMaxDel.X + xPlus, -yPlus)};
            minExt = minExt.TransformBy(mat2.Inverse());
            minExt = minExt.TransformBy(mat.Inverse());

            var plane = new Plane(minExt, normal);
            foreach (P2 pt in bPts)
                pts.Add(plane.EvaluatePoint(pt.RotateBy(rotation, P2.Origin)));

            return true;
        }

        /// <summary>
        /// Same 0-to-1 mapping as the Size overload, with the extents' minimum point as anchor and
        /// their width and height as size. Y is flipped so that the top edge is 0.
        /// </summary>
        public static Point PointRelativeTo(Point point, Extents3d sectorExtents)
        {
            var sx = sectorExtents.MaxPoint.X - sectorExtents.MinPoint.X;
            var sy = sectorExtents.MaxPoint.Y - sectorExtents.MinPoint.Y;

            return new Point(
                Math.Abs(sx) > 0.000001 ? (point.X - sectorExtents.MinPoint.X) / sx : 0.0,
                Math.Abs(sy) > 0.000001 ? 1.0 - (point.Y - sectorExtents.MinPoint.Y) / sy : 0.0
                );
        }

        /// <summary>
        /// Expresses a distance as a fraction of the extents' width. For example, 50 against a
        /// width of 200 gives 0.25. A near-zero width gives 0.
        /// </summary>
        public static double DistanceXRelativeTo(double distance, Extents3d sectorExtents)
        {
            var sx = sectorExtents.MaxPoint.X - sectorExtents.MinPoint.X;
            return Math.Abs(sx) > 0.000001 ? distance / sx : 0.0;            
        }

        /// <summary>
        /// Expresses a distance as a fraction of the extents' height, with no Y flip because this
        /// is a length, not a position. A near-zero height gives 0.
        /// </summary>
        public static double DistanceYRelativeTo(double distance, Extents3d sectorExtents)
        {
            var sy = sectorExtents.MaxPoint.Y - sectorExtents.MinPoint.Y;
            return Math.Abs(sy) > 0.000001 ? distance / sy: 0.0;            
        }
    }
}
