/*
 * Helpers for AutoCAD drawings: turning a region's boundary into closed polylines, turning
 * single-line text into cleaned MText and picking the one text that lies inside a polyline,
 * building and applying UCS matrices, looking up and erasing objects by handle value, giving the
 * current text style a default height in the drawing's units, and finding or closing open
 * documents by file path. IsOpen and CloseDwg both resolve document paths through GetRealPath, so
 * they match paths the same way. Methods that take a Transaction only add or change objects inside
 * it and leave committing to the caller; AutoStyleHeight starts and commits its own. The only
 * shared state is the read-only default text size.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Caliburn.Micro;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Runtime;
using AcadApp = Autodesk.AutoCAD.ApplicationServices.Core.Application;
using ZENVERO.Acad.Utils.Extensions.GeometryExtensions;
using Polyline = Autodesk.AutoCAD.DatabaseServices.Polyline;
using Region = Autodesk.AutoCAD.DatabaseServices.Region;

namespace ZENVERO.Acad.Utils
{
    public static class DrawingUtils
    {
        /// <summary>
        /// Kapalı bir region'a uygun boundry'leri çıkarıp polyline oluşturur.
        /// </summary>
        /// <param name="erase"> Koordinatları çıkarılan objeyi silmek isteyip istemediğini belirtir. </param>
        public static List<Polyline> CreateRegionPolylines(Transaction transaction, BlockTableRecord btr, Region region, bool erase)
        {
            // A plane through the world origin with the region's normal. Every exploded curve is
            // projected into its 2D coordinates, and the finished polylines are mapped back with
            // PlaneToWorld.
            var plane = new Plane(Point3d.Origin, region.Normal);
            var polylineSegmentCollection = new PolylineSegmentCollection();
            // Each curve handled below overwrites this. After the loop it holds the start point of
            // the last curve, or its centre for a circle or ellipse. Its Z in plane coordinates
            // becomes the elevation of every polyline built.
            Point3d startPoint = Point3d.Origin;
            var regionPolylines = new List<Polyline>();
            
            // Captured before the region may be erased, so the new polylines can take its layer.
            var layer = region.Layer;
            
            using (var regionCollection = new DBObjectCollection())
            {
                region.Explode(regionCollection);
                // Count is re-read on each pass. The non-planar spline branch appends exploded
                // pieces to regionCollection, and this condition lets later passes handle them as
                // ordinary lines and arcs.
                for (int i = 0; i < regionCollection.Count; i++)
                {
                    using (var dbObject = regionCollection[i])
                    {
                        // Dispatch is by exact runtime type name, so any other entity type falls
                        // through to the default case.
                        switch (dbObject.GetType().Name)
                        {
                            case nameof(Line):
                                var tmp = (Line) dbObject;
                                startPoint = tmp.StartPoint;
                                var line = new LineSegment2d(startPoint.Convert2d(plane), tmp.EndPoint.Convert2d(plane));
                                polylineSegmentCollection.Add(new PolylineSegment(line));
                                break;
                            case nameof(Arc):
                                var tmpArc = (Arc) dbObject;
                                startPoint = tmpArc.StartPoint;
                                // Builds a three-point arc. The point at the parameter halfway
                                // between the start and end angles lies in the middle of the arc,
                                // which fixes the side of the chord the arc bulges to. For an arc
                                // from 0 to π/2, the middle point is taken at π/4.
                                var arc = new CircularArc2d(startPoint.Convert2d(plane),
                                    tmpArc.GetPointAtParameter(tmpArc.StartAngle + tmpArc.TotalAngle / 2).Convert2d(plane),
                                    tmpArc.EndPoint.Convert2d(plane));
                                polylineSegmentCollection.Add(new PolylineSegment(arc));
                                break;
                            case nameof(Circle):
                                var tmpCircle = (Circle) dbObject;
                                startPoint = tmpCircle.Center;
                                polylineSegmentCollection.AddRange(new PolylineSegmentCollection(tmpCircle));
                                break;
                            case nameof(Ellipse):
                                var tmpEllipse = (Ellipse) dbObject;
                                startPoint = tmpEllipse.Center;
                                polylineSegmentCollection.AddRange(new PolylineSegmentCollection(tmpEllipse));
                                break;
                            case nameof(Spline):
                                var tmpSpline = (Spline) dbObject;
                                startPoint = tmpSpline.StartPoint;
                                // With the normal along world Z, the segments of the spline's
                                // polyline are added directly. Otherwise that polyline is exploded
                                // and its pieces are queued in regionCollection for later passes
                                // of this loop.
                                if (region.Normal.IsParallelTo(Vector3d.ZAxis))
                                {
                                    polylineSegmentCollection.AddRange(new PolylineSegmentCollection(tmpSpline.ToPolyline()));
                                }
                                else
                                {
                                    var splineRegionCollection = new DBObjectCollection();
                                    tmpSpline.ToPolyline().Explode(splineRegionCollection);
                                    foreach (DBObject o in splineRegionCollection)
                                    {
                                        regionCollection.Add(o);
                                    }
                                }
                                break;
                            case nameof(Region):
                                var tmpRegion = (Region)dbObject;
                                // Nested regions are converted recursively without erasing. Their
                                // polylines go straight into the result and are not joined with
                                // this region's segments.
                                regionPolylines.AddRange(CreateRegionPolylines(transaction, btr, tmpRegion, false));
                                break;
                            default:
                                // Any exploded piece of a type not listed above aborts the whole
                                // conversion before the region is erased.
                                throw new NotSupportedException();
                        }
                    }
                }

                // Erasing comes only after every exploded curve has been turned into segments.
                // Erase needs write access, so a region opened for read is upgraded first.
                if (erase)
                {
                    if (!region.IsWriteEnabled)
                    {
                        region.UpgradeOpen();
                    }
                    region.Erase();
                }
                
                // Each group returned by Join becomes one polyline. A group whose ToPolyline
                // returns null is skipped.
                foreach (var segmentCollection in polylineSegmentCollection.Join())
                {
                    var srcPolyline = segmentCollection.ToPolyline();

                    if (srcPolyline == null)
                        continue;

                    // Repeated neighbouring vertices are removed before the polyline is closed.
                    CleanPolyline(srcPolyline);

                    srcPolyline.Closed = true;
                    srcPolyline.TransformBy(Matrix3d.PlaneToWorld(plane));
                    // The elevation is the Z of startPoint in plane coordinates, its offset along
                    // the normal from the world origin. All polylines from this call share it.
                    srcPolyline.Elevation = startPoint.TransformBy(Matrix3d.WorldToPlane(plane)).Z;
                    srcPolyline.Layer = layer;
                    // Each polyline is appended to the caller's block table record and registered
                    // with the caller's transaction, which must be committed for it to persist.
                    btr.AppendEntity(srcPolyline);
                    regionPolylines.Add(srcPolyline);
                    transaction.AddNewlyCreatedDBObject(srcPolyline, true);
                }

                return regionPolylines;
            }
        }
        
        /// <summary>
        /// Polyline'ın beraber arcları olduğunda aynı vertex üzerinde kalem oluyordu onun önüne geçmek için silme fonksiyonu.
        /// </summary>
        public static void CleanPolyline(Polyline polyline)
        {
            // Each vertex is compared only with the next one, so the last and first vertices are
            // never compared. After a removal, i-- makes the loop test the same index again
            // against its new neighbour. Example: with A, A, A, B, at i = 0 the second A is
            // removed, giving A, A, B. i returns to 0, the next A is removed, and A, B remains.
            for (int i = 0; i < polyline.NumberOfVertices - 1; i++)
            {
                Point3d currentPoint = polyline.GetPoint3dAt(i);
                Point3d nextPoint = polyline.GetPoint3dAt(i + 1);
                if (currentPoint == nextPoint)
                {
                    polyline.RemoveVertexAt(i + 1);
                    i--;
                }
            }
        }

        /// <summary>
        /// Seçilen dwgnin açık olup olmadığını kontrol eder.
        /// </summary>
        public static Document IsOpen(string dwgPath)
        {
            // Returns the first open document whose resolved path equals dwgPath by ordinal,
            // case-sensitive string comparison, or null when none matches.
            foreach (Document doc in AcadApp.DocumentManager)
            {
                if (GetRealPath(doc.Database) == dwgPath)
                {
                    return doc;
                }
            }
            return null;
        }
        
        public static string GetRealPath(this Database database)
        {
            // When the database's file name contains "appdata" in any letter case,
            // OriginalFileName is returned instead of Filename.
            return database.Filename.ToLower().Contains("appdata") ? database.OriginalFileName : database.Filename;
        }

        public static Matrix3d GetUcsMatrix(this Database database)
        {
            var origin = database.Ucsorg;
            var xAxis = database.Ucsxdir;
            var yAxis = database.Ucsydir;
            // The Z axis is derived from the stored UCS X and Y directions.
            var zAxis = xAxis.CrossProduct(yAxis);
            // Aligning the world axes onto the UCS axes gives the UCS-to-world transform. The
            // inverse returned maps world coordinates into UCS coordinates.
            var matrix = Matrix3d.AlignCoordinateSystem(Point3d.Origin, Vector3d.XAxis, Vector3d.YAxis, Vector3d.ZAxis, origin, xAxis, yAxis, zAxis);
            return matrix.Inverse();
        }

        public static ObjectId GetObjectId(this Database database, long handleValue)
        {
            try
            {
                // The handle is built from the raw long value and looked up without creating a new
                // id. Any exception, such as one for an unknown handle, yields ObjectId.Null.
                var handle = new Handle(handleValue);
                return database.GetObjectId(false, handle, 0);
            }
            catch (System.Exception)
            {
                return ObjectId.Null;
            }
        }

        public static MText ConvertAnyTextToProperMText(Database database, Transaction transaction, ObjectId objectId, string specificLayer = null)
        {
            // The object is opened for write whatever its type, because a DBText found here is
            // erased and an MText's contents are rewritten.
            var dbObject = transaction.GetObject(objectId, OpenMode.ForWrite);
            
            var mText = dbObject as MText;
            if (mText == null)
            {
                // Returns null when the object is neither MText nor DBText, or when a layer filter
                // is given and the DBText is on another layer. Because && binds tighter than ||, a
                // null specificLayer accepts any layer.
                if (!(dbObject is DBText dbText) || dbText.Layer != specificLayer && specificLayer != null)
                {
                    return null;
                }
                
                var bt = (BlockTable) transaction.GetObject(database.BlockTableId, OpenMode.ForRead);
                var modelSpace = (BlockTableRecord) transaction.GetObject(bt[BlockTableRecord.ModelSpace], OpenMode.ForWrite);
                // The replacement MText always goes into model space. It takes the text's
                // position, string and height.
                mText = new MText();
                mText.Location = dbText.Position;
                mText.Contents = dbText.TextString;
                mText.Height = dbText.Height;
                // The MText stays on the text's layer, so the layer filter below still finds it.
                mText.Layer = dbText.Layer;
                // Switches the attachment point to middle-centre and shifts Location to
                // compensate, so the text's visual position is kept.
                mText.SetAttachmentMovingLocation(AttachmentPoint.MiddleCenter);
                modelSpace.AppendEntity(mText);
                transaction.AddNewlyCreatedDBObject(mText, true);
                // The source DBText is erased, and callers get only the new MText back.
                dbText.Erase();
            }

            // This second filter matters for objects that were MText from the start.
            if (mText.Layer != specificLayer && specificLayer != null)
            {
                return null;
            }
            
            try
            {
                // Rewrites Contents from the plain Text, so MText formatting codes are dropped.
                // Line breaks become spaces, the ends are trimmed and runs of whitespace shrink to
                // one space. Example: "A\r\n  B " becomes "A   B" and then "A B". Any exception is
                // ignored and leaves the contents unchanged.
                mText.Contents = Regex.Replace(mText.Text.Replace("\r\n", " ").Replace("\r", " ").Replace("\n"," ").Trim(), @"\s{2,}", " ");
            }
            catch (System.Exception)
            {
            }

            return mText;
        }

        public static MText GetPolylineUniqueText(this Polyline polyline, List<MText> texts)
        {
            MText suitableText = null;
            bool found = false;

            // Vertices are read once as 2D points. Bulges are not used, so arc segments count as
            // straight chords.
            var vertexCount = polyline.NumberOfVertices;
            List<Point2d> vertices = new List<Point2d>();
            for (int i = 0; i < vertexCount; i++)
            {
                vertices.Add(polyline.GetPoint2dAt(i));
            }

            foreach(var text in texts)
            {
                // Only the text's X and Y are used, matched against the polyline's 2D vertex
                // coordinates.
                var textPoint = new Point2d(text.Location.X, text.Location.Y);
                double angleSum = 0;
                
                // Winding test: summing the signed angle each edge subtends at the text point
                // gives about ±2π when the point is inside and about 0 when it is outside. The
                // modulo adds the closing edge from the last vertex back to the first.
                for (int i = 0; i < vertexCount; i++)
                {
                    double x1 = vertices[i].X - textPoint.X;
                    double y1 = vertices[i].Y - textPoint.Y;
                    double x2 = vertices[(i + 1) % vertexCount].X - textPoint.X;
                    double y2 = vertices[(i + 1) % vertexCount].Y - textPoint.Y;
                    
                    angleSum += Angle2D(x1, y1, x2, y2);
                }
                
                // π sits halfway between the inside and outside totals. The first text found
                // inside is kept. A second one means the match is not unique, and the method
                // returns null at once. When no text is inside, the result is also null.
                if (Math.Abs(angleSum) >= Math.PI)
                {
                    if(!found)
                    {
                        suitableText = text;
                        found = true;
                    }
                    else
                    {
                        return null;
                    }
                }
            }

            return suitableText;
        }
        
        static double Angle2D(double x1, double y1, double x2, double y2)
        {
            double dtheta, theta1, theta2;

            theta1 = Math.Atan2(y1, x1);
            theta2 = Math.Atan2(y2, x2);
            
            // The difference of the two directions is wrapped into [-π, π], giving the smaller
            // signed turn. Example: 170° to -170° gives -340°, which wraps to +20°.
            dtheta = theta2 - theta1;
            while (dtheta > Math.PI)
            {
                dtheta -= 2 * Math.PI;
            }
            
            while (dtheta < -Math.PI)
            {
                dtheta += 2 * Math.PI;
            }

            return (dtheta);
        }

        /// <summary>
        /// The height applied to meter drawings; the other units scale it below.
        /// </summary>
        private static readonly double _defaultTextSize = 0.45;
        
        public static void AutoStyleHeight(this Database database)
        {
            using(Transaction transaction = database.TransactionManager.StartTransaction())
            {
                // If the current text style record can't be cast, the method returns without
                // committing, so disposing the transaction rolls it back.
                if (!(transaction.GetObject(database.Textstyle, OpenMode.ForWrite) is TextStyleTableRecord
                    textStyleTableRecord))
                {
                    return;
                }

                // Only a style height of about zero (below 0.001) is replaced; a style with a
                // fixed height is kept.
                if (Math.Abs(textStyleTableRecord.TextSize) < 0.001)
                {
                    // The branches multiply the meter height by that unit's count per meter. For
                    // example, Millimeters gives 0.45 × 1000 = 450 and Centimeters gives 0.45 ×
                    // 100 = 45. Units not listed leave the height at zero.
                    if (database.Insunits.Equals(UnitsValue.Meters))
                    {
                        textStyleTableRecord.TextSize = _defaultTextSize;
                    }
                    else if (database.Insunits.Equals(UnitsValue.Millimeters))
                    {
                        textStyleTableRecord.TextSize = _defaultTextSize * 1000;
                    }
                    else if (database.Insunits.Equals(UnitsValue.Centimeters))
                    {
                        textStyleTableRecord.TextSize = _defaultTextSize * 100;
                    }
                    else if (database.Insunits.Equals(UnitsValue.Kilometers))
                    {
                        textStyleTableRecord.TextSize = _defaultTextSize * 0.001;
                    }
                    else if (database.Insunits.Equals(UnitsValue.MicroInches))
                    {
                        textStyleTableRecord.TextSize = _defaultTextSize * 39370078.74;
                    }
                    else if (database.Insunits.Equals(UnitsValue.Mils))
                    {
                        textStyleTableRecord.TextSize = _defaultTextSize * 39370.0787;
                    }
                    else if (database.Insunits.Equals(UnitsValue.Angstroms))
                    {
                        textStyleTableRecord.TextSize = _defaultTextSize * 1e+10;
                    }
                    else if (database.Insunits.Equals(UnitsValue.Nanometers))
                    {
                        textStyleTableRecord.TextSize = _defaultTextSize * 1e+09;
                    }
                    else if (database.Insunits.Equals(UnitsValue.Microns))
                    {
                        textStyleTableRecord.TextSize = _defaultTextSize * 1e+06;
                    }
                    else if (database.Insunits.Equals(UnitsValue.Decimeters))
                    {
                        textStyleTableRecord.TextSize = _defaultTextSize * 10;
                    }
                    else if (database.Insunits.Equals(UnitsValue.Dekameters))
                    {
                        textStyleTableRecord.TextSize = _defaultTextSize * 0.1;
                    }
                    else if (database.Insunits.Equals(UnitsValue.Hectometers))
                    {
                        textStyleTableRecord.TextSize = _defaultTextSize * 0.01;
                    }
                    else if (database.Insunits.Equals(UnitsValue.Gigameters))
                    {
                        textStyleTableRecord.TextSize = _defaultTextSize * 1e-09;
                    }
                    else if (database.Insunits.Equals(UnitsValue.Astronomical))
                    {
                        textStyleTableRecord.TextSize = _defaultTextSize * 6.68458712e-12;
                    }
                    else if (database.Insunits.Equals(UnitsValue.LightYears))
                    {
                        textStyleTableRecord.TextSize = _defaultTextSize * 1.0570234e-16;
                    }
                    else if (database.Insunits.Equals(UnitsValue.Parsecs))
                    {
                        textStyleTableRecord.TextSize = _defaultTextSize * 3.2407793e-17;
                    }
                    else if (database.Insunits.Equals(UnitsValue.Miles))
                    {
                        textStyleTableRecord.TextSize = _defaultTextSize * 0.00062137118;
                    }
                    else if(database.Insunits.Equals(UnitsValue.Inches))
                    {
                        textStyleTableRecord.TextSize = _defaultTextSize * 39.3700787;
                    }
                    else if(database.Insunits.Equals(UnitsValue.Yards))
                    {
                        textStyleTableRecord.TextSize = _defaultTextSize * 1.0936133;
                    }
                    else if(database.Insunits.Equals(UnitsValue.Feet))
                    {
                        textStyleTableRecord.TextSize = _defaultTextSize * 3.2808399;
                    }
                }
                
                // The commit runs even when no branch changed anything.
                transaction.Commit();
            }
        }
        
        public static void SetUcs(this Editor editor, Point3d startPt, Matrix3d currentUcs, Point3d endPt)
        {
            // Both points are mapped by currentUcs and then flattened to Z = 0, so only their
            // direction in XY matters.
            startPt = startPt.TransformBy(currentUcs);
            endPt = endPt.TransformBy(currentUcs);
            startPt = new Point3d(startPt.X, startPt.Y, 0.0);
            endPt = new Point3d(endPt.X, endPt.Y, 0.0);
            var dir = endPt - startPt;
            dir = dir.GetNormal();
            // The Y axis is the X direction turned 90° counter-clockwise in the XY plane. For
            // example, start (0,0) and end (2,0) give X (1,0,0) and Y (0,1,0).
            var acs = new CoordinateSystem3d(startPt, dir, new Vector3d(-dir.Y, dir.X, dir.Z));

            var wcs = Matrix3d.Identity.CoordinateSystem3d;
            // Aligning the world axes onto the new system yields the matrix that the editor takes
            // as its current UCS.
            var matrix = Matrix3d.AlignCoordinateSystem(wcs.Origin, wcs.Xaxis, wcs.Yaxis, wcs.Zaxis, acs.Origin,
                acs.Xaxis, acs.Yaxis, acs.Zaxis);
            // The new UCS maps the world onto an origin at the start point, with X running
            // towards the end point.
            editor.CurrentUserCoordinateSystem = matrix;
        }

        public static void RemoveObject(Database database, Transaction transaction, long id)
        {
            // The long is treated as a handle value, and a failed lookup comes back as
            // ObjectId.Null.
            var objectId = GetObjectId(database, id);
            if (!objectId.IsErased)
            {
                // Opened with openErased set to true; an id that is already erased is skipped by
                // the check above.
                transaction.GetObject(objectId, OpenMode.ForWrite, false, true).Erase();
            }
        }
        
        public static bool CloseDwg(string file, bool save = true)
        {
            var docs = AcadApp.DocumentManager;
            bool result = CloseDwg(file, docs, save);
            // When closing leaves no document open, a new one is created from the acadiso.dwt
            // template and made active, so an active document remains.
            if (docs.Count == 0)
            {
                var doc = AcadApp.DocumentManager.Add("acadiso.dwt");
                AcadApp.DocumentManager.MdiActiveDocument = doc;
            }

            return result;
        }

        private static bool CloseDwg(string filepath, DocumentCollection docs, bool save)
        {
            var result = false;

            // Every document whose resolved path matches is closed, not just the first.
            foreach (Document doc in docs)
            {
                if (GetRealPath(doc.Database) == filepath)
                {
                    // Read-only documents, and all documents when save is false, are discarded.
                    // Others are saved under their own Name before closing.
                    if (doc.IsReadOnly || !save)
                    {
                        doc.CloseAndDiscard();
                    }
                    else
                    {
                        doc.CloseAndSave(doc.Name);
                    }

                    // The result is true when at least one document matched and was closed.
                    result = true;
                }
            }

            return result;
        }
    }
}
