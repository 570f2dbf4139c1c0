/*
 * Places, sizes, merges, aligns and creates MText and DBText entities on the ZONING layer of an
 * AutoCAD drawing's model space. Public methods open their own transaction on the given database
 * and commit it at the end; private helpers take that transaction and leave committing to the
 * caller. Sizing runs from AutoSize into FtAutoSizePlace. That routine builds candidate points
 * with CalculePossiblePoints, SearchPossiblePoints and CalculePossiblePointsFromCentroid, tries
 * them through FtAutoSizePlaceVerif and the outline intersection tests, and shrinks one shared
 * size factor until texts fit their zone polylines and stop overlapping. Merge helpers erase the
 * source texts and build one combined MText at their average position, while the xref helpers copy
 * matching texts into model space as new ZONING entities.
 */
namespace ZENVERO.Acad.BusinessLogic.Services
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Linq.Expressions;
    using Autodesk.AutoCAD.DatabaseServices;
    using Autodesk.AutoCAD.Geometry;
    using Caliburn.Micro;
    using ZENVERO.Acad.BusinessLogic.Services.Interfaces;
    using ZENVERO.Acad.Utils;
    using ZENVERO.Acad.Utils.Extensions.GeometryExtensions;
    using ZENVERO.BusinessLogic.Services;
    using ZENVERO.BusinessLogic.Services.Interfaces;
    using ZENVERO.Models.Models;

    /// <summary>
    /// TextService.
    /// </summary>
    public class TextService : ITextService
    {
        /// <summary>
        /// Default text size.
        /// </summary>
        public const double DefaultTextSize = 0.75;

        /// <summary>
        /// Autocenter verification return code.
        /// </summary>
        private enum AutoCenterVerifReturnCode
        {
            /// <summary>
            /// Ok
            /// </summary>
            Ok = 0,

            /// <summary>
            /// PolylineError
            /// </summary>
            PolylineError = 1,

            /// <summary>
            /// TextError
            /// </summary>
            TextError = 2,
        }

        /// <summary>
        /// Resolved in the constructor; used only by AutomaticTexts to fetch a zoning's polylines
        /// and texts.
        /// </summary>
        private readonly IZoningService _zoningService;
        /// <summary>
        /// Every public method except ImportTextFromXref writes one information entry naming
        /// itself; ImportTextFromXref's entry is written by GetEntitiesIdToCopyFromXref, once per
        /// block it scans.
        /// </summary>
        private readonly IFC1Logger _fc1Logger;

        /// <summary>
        /// Initializes a new instance of the <see cref="TextService"/> class.
        /// </summary>
        public TextService()
        {
            // Both dependencies come from the Caliburn.Micro IoC container, so the container must
            // be configured before a TextService is constructed; resolution happens once per
            // instance.
            _zoningService = IoC.Get<IZoningService>();
            _fc1Logger = IoC.Get<IFC1Logger>();
        }

        /// <summary>
        /// Lines up texts horizontaly or verticaly.
        /// </summary>
        /// <param name="database">Drawing database.</param>
        /// <param name="entities">Texts ids.</param>
        /// <param name="ucs">Transform matrix.</param>
        /// <param name="isX">Aligned on row or colunm.</param>
        public void Align(Database database, List<ObjectId> entities, Matrix3d ucs, bool isX)
        {
            _fc1Logger.Information(FC1LoggerForWhat.None, "TextService/Align");

            using (var transaction = database.TransactionManager.StartTransaction())
            {
                // -1 in both coordinates marks that no reference text has been read yet; the first
                // MText in the list sets the reference and is itself left where it is.
                double alignX = -1;
                double alignY = -1;

                foreach (ObjectId id in entities)
                {
                    // Ids that are not MText, such as lines, DBText or polylines, come back as
                    // null and are skipped, so they neither set the reference nor move.
                    var dbObject = transaction.GetObject(id, OpenMode.ForWrite) as MText;
                    if (dbObject != null)
                    {
                        if (Math.Abs(alignX - -1) < 0.001 && Math.Abs(alignY - -1) < 0.001)
                        {
                            // Reference coordinates are taken after applying the ucs matrix, so
                            // alignment happens in that frame rather than in raw world
                            // coordinates.
                            alignX = dbObject.Location.TransformBy(ucs).X;
                            alignY = dbObject.Location.TransformBy(ucs).Y;
                        }
                        else
                        {
                            // isX true copies the reference X, stacking texts in a column; false
                            // copies Y, putting them on one row. Example: reference at (5, 2) and
                            // another text at (8, 7): isX gives (5, 7), otherwise (8, 2).
                            if (isX)
                            {
                                // The location is mapped into the ucs frame, one coordinate is
                                // replaced, and the result is mapped back with the inverse matrix,
                                // so the other coordinate and Z in that frame are kept.
                                dbObject.Location = dbObject.Location.TransformBy(ucs);
                                dbObject.Location = new Point3d(alignX, dbObject.Location.Y, dbObject.Location.Z);
                                dbObject.Location = dbObject.Location.TransformBy(ucs.Inverse());
                            }
                            else
                            {
                                dbObject.Location = dbObject.Location.TransformBy(ucs);
                                dbObject.Location = new Point3d(dbObject.Location.X, alignY, dbObject.Location.Z);
                                dbObject.Location = dbObject.Location.TransformBy(ucs.Inverse());
                            }
                        }
                    }
                }

                // Moves made on the write-opened texts persist only through this commit.
                transaction.Commit();
            }
        }

        /// <summary>
        /// Automatically centers text.
        /// </summary>
        /// <param name="database">Drawing database.</param>
        /// <param name="ids">Ids of texts to be centered.</param>
        public void AutoCenter(Database database, List<ObjectId> ids)
        {
            _fc1Logger.Information(FC1LoggerForWhat.None, "TextService/AutoCenter");

            using (var transaction = database.TransactionManager.StartTransaction())
            {
                // Without ids every ZONING MText in model space is centered; with ids only the
                // chosen texts are, and only those on the ZONING layer.
                var autoCenterAll = true;

                var pls = new List<Polyline>();
                var pltexts = new List<MText>();
                // A null or empty list takes the all-texts path rather than doing nothing.
                if (ids != null && ids.Count > 0)
                {
                    autoCenterAll = false;
                    foreach (ObjectId id in ids)
                    {
                        // Opened for write because CenterTextInPl later changes attachment and
                        // location on these objects.
                        var dbObject = transaction.GetObject(id, OpenMode.ForWrite) as MText;
                        if (dbObject != null && dbObject.Layer == "ZONING")
                        {
                            pltexts.Add(dbObject);
                        }
                    }
                }

                // Polylines are always gathered; texts from model space are added to pltexts only
                // in the all-texts case. If ids were given but none is a ZONING MText, pltexts
                // stays empty and nothing moves.
                GetZoningPolylinesAndTexts(database, transaction, pls, autoCenterAll, pltexts);

                foreach (var polyline in pls)
                {
                    // Each ZONING polyline picks its text from the shared pltexts list through
                    // GetPolylineUniqueText.
                    CenterTextInPl(polyline, pltexts);
                }

                transaction.Commit();
            }
        }

        /// <summary>
        /// Create texts automatically based on polylines in zoning space
        /// that do not have text.
        /// </summary>
        /// <param name="zoning">Zoning.</param>
        /// <param name="database">Drawing database.</param>
        /// <param name="zoneName">Prefixed text name.</param>
        public void AutomaticTexts(Zoning zoning, Database database, string zoneName)
        {
            // zoning must not be null; its Id is read for the log entry before anything else.
            _fc1Logger.Information(FC1LoggerForWhat.None, "TextService/AutomaticTexts zoning=" + zoning.Id + " text=" + zoneName);

            using (var transaction = database.TransactionManager.StartTransaction())
            {
                // Created once per call so numbering continues across all polylines filled in this
                // transaction.
                var autoIncrementText = new AutoIncrementText(database, transaction, zoneName);

                _zoningService.GetZoningTextsAndPolylines(zoning, database, transaction, out List<Polyline> pls, out List<MText> pltexts);

                // The current text style's TextSize becomes the height of new texts; a zero size
                // leaves MText's own default height.
                var textStyle = (TextStyleTableRecord)transaction.GetObject(database.Textstyle, OpenMode.ForWrite);

                foreach (var polyline in pls)
                {
                    var found = false;
                    // A polyline counts as labelled if any text's insertion point lies inside it,
                    // as tested by IsPointInPolyline.
                    foreach (var text in pltexts)
                    {
                        if (polyline.IsPointInPolyline(text.Location))
                        {
                            found = true;
                            break;
                        }
                    }

                    if (!found)
                    {
                        var text = InsertTextIntoPolyline(database, transaction, polyline, autoIncrementText, textStyle.TextSize);
                        if (text != null)
                        {
                            // New texts join pltexts, so a later polyline containing the same
                            // centroid, such as an enclosing zone, is seen as already labelled.
                            pltexts.Add(text);
                        }
                    }
                }

                transaction.Commit();
            }
        }

        /// <summary>
        /// Merge texts in the same polyline.
        /// </summary>
        /// <param name="database">Drawing database.</param>
        public void AutoMerge(Database database)
        {
            _fc1Logger.Information(FC1LoggerForWhat.None, "TextService/AutoMerge");

            using (var transaction = database.TransactionManager.StartTransaction())
            {
                // Model space is opened for write because PolylineMergeTexts appends merged texts
                // to it.
                var btr =
                    (BlockTableRecord)transaction
                        .GetObject(
                            SymbolUtilityServices.GetBlockModelSpaceId(database),
                            OpenMode.ForWrite);

                foreach (ObjectId id in btr)
                {
                    // The third argument false means erased objects are not opened; entities that
                    // are not polylines cast to null.
                    var polyline = transaction.GetObject(id, OpenMode.ForWrite, false) as Polyline;
                    if (polyline != null && polyline.Layer == "ZONING")
                    {
                        // Each ZONING polyline gathers the ZONING texts whose insertion points
                        // fall inside it and merges them when there are two or more.
                        PolylineMergeTexts(transaction, btr, polyline);
                    }
                }

                transaction.Commit();
            }
        }

        /// <summary>
        /// Set the same size for all zone text based on the smallest text.
        /// </summary>
        /// <param name="zoning">Zoning.</param>
        /// <param name="database">Drawing database.</param>
        /// <param name="numberOfSectors">Number of Sectors in the FT.</param>
        /// <returns>Text height.</returns>
        public double AutoSize(Zoning zoning, Database database, int numberOfSectors = 1)
        {
            _fc1Logger.Information(FC1LoggerForWhat.None, "TextService/AutoSize zoning=" + zoning.Id);

            double textHeight;
            using (var transaction = database.TransactionManager.StartTransaction())
            {
                // The sector count becomes a step multiplier by rounding its square root: 1 or 2
                // sectors give 1, 3 to 6 give 2, 7 to 12 give 3.
                var staircaseFactor = (int)Math.Round(Math.Sqrt(numberOfSectors), 0);
                // Runs sizing without centroids, without angles and with noMove, so texts keep
                // their positions and only their heights shrink. The value returned is the size
                // factor relative to the sector polyline's height, not an absolute height. It is 0
                // when the zoning has no sector or its polyline cannot be opened.
                textHeight = FtAutoSizePlace(database, transaction, zoning, staircaseFactor, false, false, true);

                transaction.Commit();
            }

            return textHeight;
        }

        /// <summary>
        /// Builds the ordered candidate list that FtAutoSizePlaceVerif walks until one fits. The
        /// order is the zone's centroid from the map when it lies inside the polyline, then the
        /// bounding-box centre when inside, then the text's current location, then the edge-based
        /// points of SearchPossiblePoints. With withSupplmtalAngles each of the first two points
        /// appears five times with the angles below; otherwise it appears once at angle 0.
        /// </summary>
        private List<(Point3d, double)> CalculePossiblePoints(
            Polyline polylineZone,
            List<Polyline> islandsInsidePoly,
            MText mText,
            Matrix3d ucsMatrix,
            Dictionary<ObjectId, Point3d> centroids,
            bool withSupplmtalPoints,
            bool withSupplmtalAngles,
            bool withAngles = true)
        {
            // Angles in radians for 90, 60, 30, -30 and -60 degrees, tried in that order.
            var angles = new List<double>() { Math.PI / 2, Math.PI / 3, Math.PI / 6, -Math.PI / 6, -Math.PI / 3 };
            var orderPoints = new List<(Point3d point, double angle)>();
            var extensionsPolyline = polylineZone.GeometricExtents;

            orderPoints.Clear();

            Point3d point;
            if (centroids.ContainsKey(polylineZone.ObjectId))
            {
                point = centroids[polylineZone.ObjectId];
                if (polylineZone.IsPointInPolyline(point))
                {
                    if (withSupplmtalAngles)
                    {
                        foreach (var angle in angles)
                        {
                            orderPoints.Add((point, angle));
                        }
                    }
                    else
                    {
                        orderPoints.Add((point, 0));
                    }
                }
            }

            // Midpoint of the extents diagonal; for a concave zone it can fall outside and is then
            // skipped.
            point = extensionsPolyline.MinPoint + (extensionsPolyline.MinPoint.GetVectorTo(extensionsPolyline.MaxPoint) / 2);
            if (polylineZone.IsPointInPolyline(point))
            {
                if (withSupplmtalAngles)
                {
                    foreach (var angle in angles)
                    {
                        orderPoints.Add((point, angle));
                    }
                }
                else
                {
                    orderPoints.Add((point, 0));
                }
            }

            // The current location is always included, even when it lies outside the zone, so the
            // text can stay put if the boundary tests accept it.
            orderPoints.Add((mText.Location, 0));

            orderPoints.AddRange(SearchPossiblePoints(mText, polylineZone, islandsInsidePoly, ucsMatrix, withSupplmtalPoints, withAngles));

            return orderPoints;
        }

        /// <summary>
        /// Produces points stepping out from the zone centre in the four UCS axis directions, for
        /// the non-angle overlap phase. The centre is the mapped centroid if present, else the
        /// extents midpoint; if that centre lies outside the zone the result is empty. The centre
        /// itself is not a candidate, because the first point lies one step away.
        /// </summary>
        private List<(Point3d, double)> CalculePossiblePointsFromCentroid(
            Polyline polylineZone,
            List<Polyline> islandsInsidePoly,
            MText mText,
            Matrix3d ucsMatrix,
            Dictionary<ObjectId, Point3d> centroids,
            double textOffset)
        {
            var orderPoints = new List<(Point3d point, double angle)>();

            orderPoints.Clear();

            var extensionsPolyline = polylineZone.GeometricExtents;
            Point3d point;
            if (centroids.ContainsKey(polylineZone.ObjectId))
            {
                point = centroids[polylineZone.ObjectId];
            }
            else
            {
                point = extensionsPolyline.MinPoint + (extensionsPolyline.MinPoint.GetVectorTo(extensionsPolyline.MaxPoint) / 2);
            }

            if (!polylineZone.IsPointInPolyline(point))
            {
                return orderPoints;
            }

            // Step length depends on the drawing's insertion units, for example 0.1 in metres and
            // 100 in millimetres.
            var unit = GetStepFromUnits(mText.Database);

            // Values 0 to 3 select UCS +X, +Y, -X and -Y, a quarter turn apart.
            var factor2 = new List<int>();
            factor2.Add(0);
            factor2.Add(1);
            factor2.Add(2);
            factor2.Add(3);

            var ucsPlane = new Plane(Point3d.Origin, Vector3d.ZAxis);
            // Angle of the UCS X axis measured in the world XY plane, so the four directions
            // follow the current UCS rotation.
            var ucsAngleOnPlane = ucsMatrix.CoordinateSystem3d.Xaxis.AngleOnPlane(ucsPlane);

            foreach (var f in factor2)
            {
                var angle2 = ucsAngleOnPlane + f * Math.PI / 2;
                var distance = unit;
                var boolGo = true;
                while (boolGo)
                {
                    var vector = new Vector3d(Math.Cos(angle2), Math.Sin(angle2), 0).GetNormal() * distance;
                    var pt = point + vector;

                    // Along the horizontal directions the text needs half its width plus
                    // textOffset of clearance from the boundary, and along the vertical ones half
                    // its height plus textOffset. Example: width 4, height 1 and offset 0.1 give
                    // 2.1 and 0.6.
                    var sizeFromCenter = f == 0 || f == 2 ? (mText.ActualWidth / 2) + textOffset : (mText.ActualHeight / 2) + textOffset;

                    if (polylineZone.IsPointInPolyline(pt))
                    {
                        // A point that is inside but too close to the boundary ends that
                        // direction, as does a point outside; points farther along are not tried.
                        if (polylineZone.GetClosestPointTo(pt, false).DistanceTo(pt) >= sizeFromCenter)
                        {
                            // When an island contains the text's insertion point, the step is
                            // skipped without adding a candidate and the walk continues one step
                            // further.
                            if (FtAutoSizeVerifyIslandAndText(islandsInsidePoly, mText) == false)
                            {
                                distance += unit;
                                continue;
                            }

                            orderPoints.Add((point + vector, 0));
                        }
                        else
                        {
                            boolGo = false;
                        }
                    }
                    else
                    {
                        boolGo = false;
                    }

                    distance += unit;
                }
            }

            return orderPoints;
        }

        /// <summary>
        /// Moves the zone's text to the polyline centroid with MiddleCenter attachment, so the
        /// centroid becomes the visual middle. Nothing moves when GetPolylineUniqueText returns
        /// null or when the centroid lies outside the polyline, as it can for concave shapes.
        /// </summary>
        private void CenterTextInPl(Polyline polyline, List<MText> texts)
        {
            var mText = polyline.GetPolylineUniqueText(texts);

            if (mText != null && polyline.IsPointInPolyline(polyline.Centroid()))
            {
                mText.Attachment = AttachmentPoint.MiddleCenter;
                mText.Location = polyline.Centroid();
            }
        }

        /// <summary>
        /// Create text with only text content.
        /// </summary>
        /// <param name="database">Drawing database.</param>
        /// <param name="src">MText source with basic information.</param>
        /// <param name="endPt">Ref point.</param>
        /// <param name="text">Text to be inserted.</param>
        public void CreateMtext(Database database, MText src, Point3d endPt, string text)
        {
            _fc1Logger.Information(FC1LoggerForWhat.None, "TextService/CreateMtext text=" + text);

            using (var transaction = database.TransactionManager.StartTransaction())
            {
                // Clone yields a new copy, not yet in the database, that carries the source's
                // properties; only contents and location are replaced.
                var mtext = src.Clone() as MText;
                if (mtext == null)
                {
                    // Returning before Commit lets the using block dispose the transaction, which
                    // aborts it; nothing has been added at this point.
                    return;
                }

                mtext.Contents = text;
                mtext.Location = endPt;

                var btr =
                   (BlockTableRecord)transaction
                       .GetObject(SymbolUtilityServices.GetBlockModelSpaceId(database), OpenMode.ForWrite);

                // AppendEntity followed by AddNewlyCreatedDBObject makes the transaction own the
                // new object so the commit keeps it.
                btr.AppendEntity(mtext);
                transaction.AddNewlyCreatedDBObject(mtext, true);
                transaction.Commit();
            }
        }

        /// <summary>
        /// Core sizing routine. Sizes are fractions of the sector polyline's height measured in the
        /// UCS. The single factor factorToSmallerSpace only decreases as zones are processed, so
        /// all texts end at the same height. Phases: fit each text into its zone, resize all,
        /// resolve overlaps by moving and shrinking, optionally retry with rotation, optionally
        /// move by centroid steps, then resize all again.
        /// </summary>
        private double FtAutoSizePlace(
            Database database,
            Transaction transaction,
            Zoning zoning,
            int staircaseFactor = 1, /* Facteur de grandeur des pas de déplacement des textes */
            bool withCentroid = false,
            bool withAngle = true,
            bool noMove = false)
        {
            // With staircaseFactor 1 the factor starts at 0.018, falls by 0.0001 per step and
            // never goes below 0.006, so at most 120 reductions happen. For a sector 100 units
            // high that is a height range of 1.8 down to 0.6.
            var estimatedSmallerTextSize = staircaseFactor * 0.006;
            var iniFactorToSmallerSpace = staircaseFactor * 0.018;
            var factorToSmallerSpace = iniFactorToSmallerSpace;
            var decrement = 0.0001;
            var textSize = factorToSmallerSpace;
            // Once the factor reaches limiteOffset, which is 0.012 for factor 1, textOffset
            // switches from 0.1 to this value for the outlines passed to CreatePolylineFrom.
            var offset = -0.3;
            var textOffset = 0.1;
            var iniOffset = textOffset;
            var limiteOffset = staircaseFactor * 0.012;
            // Per text, the width-to-height ratio and the starting location are stored by
            // ObjectId, so later resizing keeps proportions and failed placements can return to
            // the start.
            var originalsWidthRatio = new Dictionary<ObjectId, double>();
            var originalsPoints = new Dictionary<ObjectId, Point3d>();
            var mapCentroids = new Dictionary<ObjectId, Point3d>();
            var islandsList = new List<Polyline>();
            var orderPointsList = new List<(Point3d, double)>();
            var ucsMatrix = database.GetUcsMatrix();

            // Without a sector there is no reference height, so the routine returns 0 and changes
            // nothing.
            if (zoning.Sector == null)
            {
                return 0;
            }

            var objSector = database.GetObjectId(zoning.Sector.PolylineId);
            var ucsSector = transaction.GetObject(objSector, OpenMode.ForRead) as Polyline;
            if (ucsSector == null)
            {
                return 0;
            }

            // A clone is transformed by the UCS matrix so the height is measured in the UCS. The
            // boundary tests use the original sector, which is still open for read. The clone is
            // disposed because it never joins the database.
            var sector = (Polyline)ucsSector.Clone();
            sector.TransformBy(ucsMatrix);
            var sectorExt = sector.GeometricExtents;
            var sectorHeight = sectorExt.MaxPoint.Y - sectorExt.MinPoint.Y;
            sector.Dispose();

            foreach (var z in zoning.Zones)
            {
                var objIdText = database.GetObjectId(z.TextId);
                var text = (MText)transaction.GetObject(objIdText, OpenMode.ForRead);
                // The ratio uses the defined width. For auto-width texts, where Width is 0, it
                // uses the rendered ActualWidth instead. Example: Width 0, ActualWidth 12 and
                // TextHeight 2 give 6.
                var ratio = text.Width / text.TextHeight;
                if (ratio <= 0)
                {
                    ratio = text.ActualWidth / text.TextHeight;
                }

                // Add throws on a duplicate key, so two zones sharing one text id fail here.
                originalsWidthRatio.Add(text.ObjectId, ratio);
                originalsPoints.Add(text.ObjectId, text.Location);

                if (withCentroid)
                {
                    var objIdPl = database.GetObjectId(z.PolylineId);
                    var pl = (Polyline)transaction.GetObject(objIdPl, OpenMode.ForRead);
                    mapCentroids.Add(pl.ObjectId, pl.Centroid());
                }
            }

            // Pour chaque itération, l'offset recule
            var useAngleAlways = false;
            // Runs at most two passes. noMove forces the counter to 2 so exactly one pass runs.
            for (var offsetRetry = 1; offsetRetry < 3; offsetRetry++)
            {
                if (noMove)
                {
                    offsetRetry = 2;
                }

                var over = true;
                foreach (var z in zoning.Zones)
                {
                    var objIdText = database.GetObjectId(z.TextId);
                    var text = (MText)transaction.GetObject(objIdText, OpenMode.ForRead);
                    var originalWidthRatio = originalsWidthRatio[text.ObjectId];

                    var objIdPl = database.GetObjectId(z.PolylineId);
                    var pl = (Polyline)transaction.GetObject(objIdPl, OpenMode.ForRead);
                    islandsList.Clear();
                    foreach (var objIdIsland in z.IslandsId)
                    {
                        var objIdIs = database.GetObjectId(objIdIsland);
                        islandsList.Add((Polyline)transaction.GetObject(objIdIs, OpenMode.ForRead));
                    }

                    orderPointsList.Clear();
                    // Moving mode asks for edge-based candidates; noMove tests only the current
                    // location.
                    if (!noMove)
                    {
                        orderPointsList = CalculePossiblePoints(pl, islandsList, text, ucsMatrix, mapCentroids, withAngle, false, withAngle);
                    }
                    else
                    {
                        orderPointsList.Add((text.Location, 0));
                    }

                    var placeIsFound = false;

                    // Each zone starts from the factor where the previous zone ended, so a zone
                    // that needed shrinking makes all later zones start smaller too.
                    textSize = factorToSmallerSpace;
                    while (!placeIsFound)
                    {
                        // The sector boundary, zone boundary and islands are checked, but other
                        // texts are not. FtAutoSizePlaceVerif leaves the text at the last
                        // candidate it tried.
                        placeIsFound = FtAutoSizePlaceVerif(text, textSize * sectorHeight, originalWidthRatio, textOffset, pl, ucsSector, islandsList, orderPointsList, false) == AutoCenterVerifReturnCode.Ok;

                        if (placeIsFound)
                        {
                            continue;
                        }

                        // Rounding to six decimals keeps floating drift from accumulating over
                        // many 0.0001 steps.
                        var tempTextSize = Math.Round(textSize - decrement, 6);
                        // If one more step would pass the minimum, the text goes back to its
                        // original point at the current size and the pass is marked as having a
                        // failure.
                        if (tempTextSize < estimatedSmallerTextSize)
                        {
                            placeIsFound = true;
                            SetTextSizeAndPosition(text, textSize * sectorHeight, originalWidthRatio, originalsPoints[text.ObjectId], 0);
                            over = false;
                        }
                        else
                        {
                            textSize = tempTextSize;
                            if (textSize <= limiteOffset)
                            {
                                textOffset = offset;
                            }

                            // The reduced factor is kept for the remaining zones and for the later
                            // phases.
                            factorToSmallerSpace = textSize;
                        }
                    }
                }

                // After a first pass with a failure, the factor and offset are reset and a second
                // pass runs once; any other outcome ends the loop by jumping the counter to 3.
                if (!useAngleAlways && !over && offsetRetry == 1)
                {
                    factorToSmallerSpace = iniFactorToSmallerSpace;
                    textOffset = iniOffset;
                    useAngleAlways = true;
                }
                else
                {
                    offsetRetry = 3;
                }
            }

            // Remet toutes les texts à une taille inférieure autorisée
            UpdateTexts2LowerSize(zoning, transaction, database, factorToSmallerSpace * sectorHeight, originalsWidthRatio);

            // Vérification des textes qui se recouvrent ou sont trop près l'un de l'autre.
            var multipleTextList = new List<MText>(); // texts in zones
            // Ids of texts that still fail after a round of the overlap loop.
            var lstStrId = new List<ObjectId>();

            foreach (var z in zoning.Zones)
            {
                var objIdText = database.GetObjectId(z.TextId);
                var text = (MText)transaction.GetObject(objIdText, OpenMode.ForRead);
                multipleTextList.Add(text);
            }

            // Overlap resolution. Each round retries placement for the listed texts, and any
            // failures lower the factor by one step before the next round.
            var lstStrToManage = GetOverlapedTexts(database, transaction, zoning, multipleTextList);

            // The overlap loop starts from the final factor of the fitting passes.
            textSize = factorToSmallerSpace;
            while (lstStrToManage.Any())
            {
                lstStrId.Clear();
                foreach (var z in zoning.Zones)
                {
                    var objIdText = database.GetObjectId(z.TextId);
                    if (lstStrToManage.Contains(objIdText))
                    {
                        var text = (MText)transaction.GetObject(objIdText, OpenMode.ForRead);

                        var objIdPl = database.GetObjectId(z.PolylineId);
                        var pl = (Polyline)transaction.GetObject(objIdPl, OpenMode.ForRead);
                        islandsList.Clear();
                        foreach (var objIdIsland in z.IslandsId)
                        {
                            var objIdIs = database.GetObjectId(objIdIsland);
                            islandsList.Add((Polyline)transaction.GetObject(objIdIs, OpenMode.ForRead));
                        }

                        if (!noMove)
                        {
                            // Candidates are rebuilt each round because the text's size may have
                            // changed since the last one.
                            orderPointsList = CalculePossiblePoints(pl, islandsList, text, ucsMatrix, mapCentroids, withAngle, false, withAngle);
                        }
                        else
                        {
                            orderPointsList.Add((text.Location, 0));
                        }

                        AutoCenterVerifReturnCode vr;

                        // Here the sector polyline is not tested but the other zone texts are, so
                        // the result can carry PolylineError, TextError or both.
                        vr = FtAutoSizePlaceVerif(text, textSize * sectorHeight, originalsWidthRatio[text.ObjectId], textOffset, pl, null, islandsList, orderPointsList, true, multipleTextList);

                        // TextError without PolylineError means some point fits the zone but every
                        // fitting point overlaps another text. Both flags mean no point fits the
                        // zone at all, since the text test runs only after a boundary pass.
                        var foundIsPosible = !vr.HasFlag(AutoCenterVerifReturnCode.TextError);
                        var foundAbovePolyline = !vr.HasFlag(AutoCenterVerifReturnCode.PolylineError);
                        // In noMove mode the fallback below is skipped.
                        if (noMove)
                        {
                            foundAbovePolyline = true;
                        }

                        // Fallback when no candidate fits the zone: the candidates are tried again
                        // ignoring the boundary, and the first one that overlaps no other text is
                        // kept.
                        if (foundIsPosible == false && foundAbovePolyline == false)
                        {
                            var candidatePoints = orderPointsList.Select(pair => pair.Item1).ToArray();
                            foreach (var candidatePoint in candidatePoints)
                            {
                                SetTextSizeAndPosition(text, textSize * sectorHeight, originalsWidthRatio[text.ObjectId], candidatePoint, 0);
                                foundIsPosible = IsNotTexteOverTexts(multipleTextList, text);
                                if (foundIsPosible)
                                {
                                    break;
                                }
                            }
                        }

                        // A text that still overlaps is put back at its original point, unless
                        // noMove is set, and kept for the next round.
                        if (foundIsPosible == false)
                        {
                            if (!noMove)
                            {
                                SetTextSizeAndPosition(text, textSize * sectorHeight, originalsWidthRatio[text.ObjectId], originalsPoints[text.ObjectId], 0);
                            }

                            lstStrId.Add(text.ObjectId);
                        }
                    }
                }

                lstStrToManage.Clear();
                if (lstStrId.Count > 0)
                {
                    foreach (var id in lstStrId)
                    {
                        lstStrToManage.Add(id);
                    }
                }

                if (lstStrToManage.Any())
                {
                    // Each round with failures lowers the factor by 0.0001 and resizes only the
                    // failed texts in place. Once the minimum would be crossed, the list is
                    // cleared and the loop ends with the overlaps left as they are.
                    var tempTextSize = Math.Round(textSize - decrement, 6);
                    if (tempTextSize >= estimatedSmallerTextSize)
                    {
                        textSize = tempTextSize;
                        factorToSmallerSpace = textSize;
                        if (textSize <= limiteOffset)
                        {
                            textOffset = offset;
                        }

                        foreach (var id in lstStrToManage)
                        {
                            var text = (MText)transaction.GetObject(id, OpenMode.ForRead);
                            SetTextSizeAndPosition(text, textSize * sectorHeight, originalsWidthRatio[text.ObjectId], text.Location, 0);
                        }
                    }
                    else
                    {
                        lstStrToManage.Clear();
                    }
                }
            }

            // Try autorotate remaining with angles
            if (withAngle && noMove == false)
            {
                // Rotation retry for every zone whose text breaks its zone or island boundary or
                // overlaps another text.
                foreach (var z in zoning.Zones)
                {
                    var objIdText = database.GetObjectId(z.TextId);
                    var text = (MText)transaction.GetObject(objIdText, OpenMode.ForRead);

                    var objIdPl = database.GetObjectId(z.PolylineId);
                    var pl = (Polyline)transaction.GetObject(objIdPl, OpenMode.ForRead);
                    islandsList.Clear();
                    foreach (var objIdIsland in z.IslandsId)
                    {
                        var objIdIs = database.GetObjectId(objIdIsland);
                        islandsList.Add((Polyline)transaction.GetObject(objIdIs, OpenMode.ForRead));
                    }

                    // The sector is passed as null here, so only the zone and its islands are
                    // checked.
                    var found = FtAutoSizeVerifyBoundary(pl, islandsList, null, text, textOffset);
                    if (found)
                    {
                        found = IsNotTexteOverTexts(multipleTextList, text);
                    }

                    if (!found)
                    {
                        // Candidates now include supplemental points along the edges and the five
                        // extra angles at the centroid and the extents centre.
                        orderPointsList = CalculePossiblePoints(pl, islandsList, text, ucsMatrix, mapCentroids, true, true, true);
                        var original = text.Location;
                        var originalRotation = text.Rotation;
                        found = FtAutoSizePlaceVerif(text, textSize * sectorHeight, originalsWidthRatio[text.ObjectId], textOffset, pl, ucsSector, islandsList, orderPointsList, true, multipleTextList) == AutoCenterVerifReturnCode.Ok;
                        // FtAutoSizePlaceVerif leaves the text at its last tried candidate, so on
                        // failure the location and rotation are restored.
                        if (!found)
                        {
                            SetTextSizeAndPosition(text, textSize * sectorHeight, originalsWidthRatio[text.ObjectId], original, originalRotation);
                        }
                    }
                }
            }

            // Overlaps are recomputed after the rotation phase; this list drives the centroid-step
            // phase that follows.
            lstStrToManage = GetOverlapedTexts(database, transaction, zoning, multipleTextList);

            // try to move texts for non-angle mode
            if (!withAngle && !noMove && lstStrToManage.Count > 0)
            {
                foreach (var z in zoning.Zones)
                {
                    var objIdText = database.GetObjectId(z.TextId);

                    if (lstStrToManage.Contains(objIdText))
                    {
                        var text = (MText)transaction.GetObject(objIdText, OpenMode.ForRead);

                        var objIdPl = database.GetObjectId(z.PolylineId);
                        var pl = (Polyline)transaction.GetObject(objIdPl, OpenMode.ForRead);
                        islandsList.Clear();
                        foreach (var objIdIsland in z.IslandsId)
                        {
                            var objIdIs = database.GetObjectId(objIdIsland);
                            islandsList.Add((Polyline)transaction.GetObject(objIdIs, OpenMode.ForRead));
                        }

                        // Saved so the text can return here if no centroid-step point frees it.
                        var original = text.Location;
                        var originalRotation = text.Rotation;
                        orderPointsList = CalculePossiblePointsFromCentroid(pl, islandsList, text, ucsMatrix, mapCentroids, textOffset);
                        var found = false;
                        // Points are tried at angle 0 in the order produced: +X, +Y, -X, -Y, each
                        // stepping outward. Only overlap with other texts is checked, not the zone
                        // boundary.
                        foreach (var cuple in orderPointsList)
                        {
                            var position = cuple.Item1;

                            SetTextSizeAndPosition(text, textSize * sectorHeight, originalsWidthRatio[text.ObjectId], position, 0);
                            found = IsNotTexteOverTexts(multipleTextList, text);
                            if (found)
                            {
                                break;
                            }
                        }

                        if (!found)
                        {
                            SetTextSizeAndPosition(text, textSize * sectorHeight, originalsWidthRatio[text.ObjectId], original, originalRotation);
                        }
                    }
                }
            }

            // The final pass gives every text the same height from the final factor, keeping its
            // location and rotation.
            UpdateTexts2LowerSize(zoning, transaction, database, textSize * sectorHeight, originalsWidthRatio);

            // Returns the factor, not textSize * sectorHeight.
            return textSize;
        }

        /// <summary>
        /// Places the text at each candidate in order and stops at the first that passes the
        /// boundary tests and, when textsZones is given, the overlap test. The return ORs two
        /// codes: PolylineError unless some point passed the boundaries, and TextError unless a
        /// point passed both. Without textsZones the result is Ok or PolylineError. The text is
        /// left at the accepted or last tried candidate.
        /// </summary>
        private AutoCenterVerifReturnCode FtAutoSizePlaceVerif(
            MText mText,
            double textHeight,
            double textRapport,
            double textOffset,
            Polyline polylineZone,
            Polyline polylineSector,
            List<Polyline> islandsInsidePoly,
            List<(Point3d point, double angle)> possiblePointAngles,
            bool withAngle,
            List<MText> textsZones = null)
        {
            var found1point = false;
            var found = AutoCenterVerifReturnCode.PolylineError;

            // Text overlap matters only when a list of other texts is supplied.
            var found2text = AutoCenterVerifReturnCode.TextError;
            if (textsZones == null)
            {
                found2text = AutoCenterVerifReturnCode.Ok;
            }

            foreach (var item in possiblePointAngles)
            {
                var point = item.point;
                var angle = item.angle;
                // withAngle false forces every candidate to horizontal.
                if (!withAngle)
                {
                    angle = 0;
                }

                SetTextSizeAndPosition(mText, textHeight, textRapport, point, angle);

                found1point = FtAutoSizeVerifyBoundary(polylineZone, islandsInsidePoly, polylineSector, mText, textOffset);

                if (found1point)
                {
                    found = AutoCenterVerifReturnCode.Ok;
                    if (textsZones != null)
                    {
                        found1point = IsNotTexteOverTexts(textsZones, mText);
                        if (found1point)
                        {
                            found2text = AutoCenterVerifReturnCode.Ok;
                        }
                    }
                }

                if (found1point)
                {
                    break;
                }
            }

            // Example: the boundary passes at some points but each of them overlaps a text, giving
            // Ok | TextError, which equals TextError.
            return found | found2text;
        }

        /// <summary>
        /// Checks in order: the text outline against the sector with no offset, against the zone
        /// with textOffset, then against each island. The first failure ends the checks. A null
        /// sector skips its test; a null zone skips both the zone and island tests.
        /// </summary>
        private bool FtAutoSizeVerifyBoundary(Polyline polylineZone, List<Polyline> islandsInsidePoly, Polyline polylineSector, MText mText, double textOffset)
        {
            var satisfied = true;
            if (polylineSector != null)
            {
                satisfied = IsNotTexteOverPolyline(polylineSector, mText, false);
            }

            if (satisfied && polylineZone != null)
            {
                satisfied = IsNotTexteOverPolyline(polylineZone, mText, false, textOffset);
            }

            if (satisfied && polylineZone != null)
            {
                satisfied = FtAutoSizeVerifyIslandBoundary(islandsInsidePoly, mText, textOffset);
            }

            return satisfied;
        }

        /// <summary>
        /// True when no island contains the text's insertion point; the text's outline is not
        /// considered.
        /// </summary>
        private static bool FtAutoSizeVerifyIslandAndText(List<Polyline> islandsInsidePoly, MText mText)
        {
            var found = true;
            foreach (var ipoly in islandsInsidePoly)
            {
                if (ipoly.IsPointInPolyline(mText.Location))
                {
                    found = false;
                    break;
                }
            }

            return found;
        }

        /// <summary>
        /// True when the text's outline neither crosses any island nor has its insertion point
        /// inside one; an empty list passes.
        /// </summary>
        private bool FtAutoSizeVerifyIslandBoundary(List<Polyline> islandsInsidePoly, MText mText, double textOffset)
        {
            var found = true;
            foreach (var ipoly in islandsInsidePoly)
            {
                if (IsNotTexteOverPolyline(ipoly, mText, true, textOffset) == false)
                {
                    found = false;
                    break;
                }
            }

            return found;
        }

        /// <summary>
        /// Chooses which texts to move. When a text overlaps exactly one other, that other's id is
        /// listed; when it overlaps several, its own id is listed. Example: A overlaps B and C,
        /// which overlap only A. Visiting A lists A, and visiting B or C lists A again, so only A
        /// moves. Duplicates are not added.
        /// </summary>
        private List<ObjectId> GetOverlapedTexts(Database database, Transaction transaction, Zoning zoning, List<MText> textsZones)
        {
            var lstStrToManage = new List<ObjectId>();

            foreach (var z in zoning.Zones)
            {
                var objIdText = database.GetObjectId(z.TextId);
                var text = (MText)transaction.GetObject(objIdText, OpenMode.ForRead);
                if (IsNotTexteOverTexts(textsZones, text) == false)
                {
                    var overtextesLst = SearchTextesOverText(textsZones, text);
                    if (overtextesLst.Count <= 1)
                    {
                        if (!lstStrToManage.Contains(overtextesLst.First().ObjectId))
                        {
                            lstStrToManage.Add(overtextesLst.First().ObjectId);
                        }
                    }
                    else
                    {
                        if (!lstStrToManage.Contains(text.ObjectId))
                        {
                            lstStrToManage.Add(text.ObjectId);
                        }
                    }
                }
            }

            return lstStrToManage;
        }

        /// <summary>
        /// Source texts are erased here, before the merged text is built, so callers that read them
        /// afterwards open them erased. Ids that are neither MText nor DBText are skipped but still count in
        /// the average.
        /// </summary>
        private static string GetPosAndMessageFromTexts(List<ObjectId> textsId, Transaction transaction, out Point3d pos)
        {
            // The inverse of the active document editor's UCS matrix maps world points into the
            // current UCS, so the ordering below uses UCS Y. This needs an active document.
            var transform = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor.CurrentUserCoordinateSystem.Inverse();

            var toOrder = new List<Tuple<string, double>>();

            var avgx = 0.0;
            var avgy = 0.0;
            var avgz = 0.0;
            foreach (var id in textsId)
            {
                var mText = transaction.GetObject(id, OpenMode.ForWrite) as MText;
                if (mText != null)
                {
                    // The average position is accumulated in world coordinates, while the sort key
                    // uses UCS Y.
                    avgx += mText.Location.X;
                    avgy += mText.Location.Y;
                    avgz += mText.Location.Z;
                    toOrder.Add(new Tuple<string, double>(mText.Text, mText.Location.TransformBy(transform).Y));
                    // Erase(true) marks the text erased in this transaction; committing makes it
                    // final, and aborting restores it.
                    mText.Erase(true);
                }
                else
                {
                    var text = transaction.GetObject(id, OpenMode.ForWrite) as DBText;
                    if (text != null)
                    {
                        avgx += text.Position.X;
                        avgy += text.Position.Y;
                        avgz += text.Position.Z;
                        toOrder.Add(new Tuple<string, double>(text.TextString, text.Position.TransformBy(transform).Y));
                        text.Erase(true);
                    }
                }
            }

            avgx /= textsId.Count;
            avgy /= textsId.Count;
            avgz /= textsId.Count;
            pos = new Point3d(avgx, avgy, avgz);

            // Texts are joined top to bottom in the UCS with single spaces. Example: "A" at UCS Y
            // 20 and "B" at Y 10 give "A B". MText contributes its plain Text, so formatting codes
            // are not carried over.
            return string.Join(" ", toOrder.OrderByDescending(o => o.Item2).Select(o => o.Item1));
        }

        /// <summary>
        /// Step length for the outward walks in CalculePossiblePointsFromCentroid and
        /// SearchPossiblePoints, chosen from the drawing's insertion units; any unit not listed
        /// uses 10.
        /// </summary>
        private double GetStepFromUnits(Database database)
        {
            double valunit = 10;

            switch (database.Insunits)
            {
                case UnitsValue.Meters:
                    valunit = 0.1;
                    break;

                case UnitsValue.Millimeters:
                    valunit = 100;
                    break;

                case UnitsValue.Centimeters:
                    valunit = 10;
                    break;

                case UnitsValue.Inches:
                    valunit = 1;
                    break;

                case UnitsValue.Feet:
                    valunit = 0.1;
                    break;
            }

            return valunit;
        }

        /// <summary>
        /// Fills the caller's lists from model space. Every polyline on ZONING goes to pls, and
        /// every ZONING MText goes to texts only when getAllText is true. Texts are opened for
        /// write so CenterTextInPl can change them.
        /// </summary>
        private void GetZoningPolylinesAndTexts(Database database, Transaction transaction, List<Polyline> pls, bool getAllText, List<MText> texts)
        {
            var btr = transaction.GetObject(SymbolUtilityServices.GetBlockModelSpaceId(database), OpenMode.ForRead) as BlockTableRecord;
            if (btr != null)
            {
                // Get only Zoning Text and Polyline
                foreach (var id in btr)
                {
                    var polyline = transaction.GetObject(id, OpenMode.ForWrite, false) as Polyline;
                    if (polyline != null && polyline.Layer == "ZONING")
                    {
                        pls.Add(polyline);
                    }
                    else if (getAllText)
                    {
                        var text = transaction.GetObject(id, OpenMode.ForWrite, false) as MText;
                        if (text != null && text.Layer == "ZONING")
                        {
                            texts.Add(text);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Walks a block definition recursively and collects new copies of texts that match the
        /// model text by layer, colour, text style and height within 0.001. The model decides the
        /// type: an MText model collects only MText, and a DBText model only DBText. Each copy is
        /// moved by matrix, the product of the block transforms along the path.
        /// </summary>
        private void GetEntitiesIdToCopyFromXref(Transaction transaction, ObjectId blockId, Entity model, Matrix3d matrix, List<Entity> colObj)
        {
            // Logs once per block visited, including each nested level.
            _fc1Logger.Information(FC1LoggerForWhat.None, "TextService/ImportTextFromXref");

            var blockTable = transaction.GetObject(blockId, OpenMode.ForRead) as BlockTableRecord;

            foreach (ObjectId id in blockTable)
            {
                var entity = transaction.GetObject(id, OpenMode.ForRead) as Entity;

                var mTextModel = model as MText;
                if (entity is MText mText && mTextModel != null)
                {
                    if (mText.Layer == mTextModel.Layer &&
                        mText.Color == mTextModel.Color &&
                        mText.TextStyleId == mTextModel.TextStyleId &&
                        Math.Abs(mText.TextHeight - mTextModel.TextHeight) < 0.001)
                    {
                        // Copies are new entities not yet in the database; CopyEntitiesToZoning
                        // adds them to model space later.
                        var cloned = PseudoCloneMText(mText);
                        cloned.TransformBy(matrix);
                        colObj.Add(cloned);
                        continue;
                    }
                }

                var dbTextModel = model as DBText;
                if (entity is DBText dbText && dbTextModel != null)
                {
                    if (dbText.Layer == dbTextModel.Layer &&
                        dbText.Color == dbTextModel.Color &&
                        dbText.TextStyleId == dbTextModel.TextStyleId &&
                        Math.Abs(dbText.Height - dbTextModel.Height) < 0.001)
                    {
                        var cloned = PseudoCloneDbText(dbText);
                        cloned.TransformBy(matrix);
                        colObj.Add(cloned);
                        continue;
                    }
                }

                if (entity is BlockReference blockReference)
                {
                    var sortie = blockReference.BlockTransform;
                    // Nested references are entered with the outer matrix multiplied by the
                    // reference's BlockTransform, so transforms compose from the outside in.
                    GetEntitiesIdToCopyFromXref(transaction, blockReference.BlockTableRecord, model, matrix * sortie, colObj);
                }
            }
        }

        /// <summary>
        /// Automatically positions and centers text.
        /// </summary>
        /// <param name="database">Drawing database.</param>
        /// <param name="id">Text id.</param>
        /// <param name="transform">Transform matrix.</param>
        /// <param name="xrefRefId">Reference id of the block that refers to the Xref containing idText.
        /// Ensure that this value is the block reference to the Xref that contains idText because the transaction, when disposed,
        /// will raise an exception if the database contains an unresolved xref.
        /// </param>
        public void ImportTextFromXref(Database database, ObjectId id, Matrix3d transform, ObjectId xrefRefId)
        {
            using var transaction = database.TransactionManager.StartTransaction();
            var model = transaction.GetObject(id, OpenMode.ForRead) as Entity;
            // An entity's BlockId is the id of the block table record that owns it, so the search
            // starts in the space holding the xref reference and reaches the xref contents by
            // recursing into that reference. An id that is not a BlockReference makes this line
            // throw.
            var blockId = (transaction.GetObject(xrefRefId, OpenMode.ForRead) as BlockReference)!.BlockId;
            // The walk starts from identity, so copies are placed only by the block transforms
            // found during recursion.
            var transformMatrix = Matrix3d.Identity;
            var colObj = new List<Entity>();

            GetEntitiesIdToCopyFromXref(transaction, blockId, model, transformMatrix, colObj);

            var btr = (BlockTableRecord)transaction.GetObject(SymbolUtilityServices.GetBlockModelSpaceId(database), OpenMode.ForWrite);

            // Copies go to model space on the ZONING layer, and the commit below keeps them.
            CopyEntitiesToZoning(colObj, btr, transaction);

            transaction.Commit();
        }

        /// <summary>
        /// Returns null for a null polyline, one not on ZONING, or an open polyline. Otherwise it
        /// adds to model space a horizontal MiddleCenter MText at the centroid, holding the next
        /// generated text.
        /// </summary>
        private MText InsertTextIntoPolyline(Database database, Transaction transaction, Polyline polyline, AutoIncrementText autoIncrementText, double textSize)
        {
            if (polyline != null && polyline.Layer == "ZONING")
            {
                if (!polyline.Closed)
                {
                    return null;
                }

                var text = new MText();

                text.Location = polyline.Centroid();
                text.Rotation = 0;
                // A non-positive style size keeps MText's default height.
                if (textSize > 0)
                {
                    text.TextHeight = textSize;
                }

                text.Attachment = AttachmentPoint.MiddleCenter;
                text.Layer = "ZONING";

                text.Contents = autoIncrementText.GetNextText();

                var btr =
                   (BlockTableRecord)transaction.GetObject(SymbolUtilityServices.GetBlockModelSpaceId(database), OpenMode.ForWrite);

                btr.AppendEntity(text);
                transaction.AddNewlyCreatedDBObject(text, true);

                return text;
            }

            return null;
        }

        /// <summary>
        /// Builds a closed outline around the text at its world angle, with textOffset passed to
        /// CreatePolylineFrom, and intersects it with the polyline. For zones it passes only when
        /// nothing crosses, the insertion point is inside and all four outline corners are inside.
        /// For islands it passes only when nothing crosses and the insertion point is outside.
        /// </summary>
        private bool IsNotTexteOverPolyline(Polyline polyline, MText mText, bool forIsland, double textOffset = 0)
        {
            var plLine = PolylineUtils.CreatePolylineFrom(mText, mText.GetWcsAngle(), true, textOffset);
            var ptColl = new Point3dCollection();

            plLine.IntersectWith(polyline, Intersect.OnBothOperands, ptColl, IntPtr.Zero, IntPtr.Zero);

            var fill = false;
            var vide = false;

            var contenu = false;

            if (polyline.IsPointInPolyline(mText.Location))
            {
                contenu = true;
                // Corner tests run only when the insertion point is inside; otherwise fill and
                // vide stay false.
                fill = polyline.IsPointInPolyline(plLine.GetPoint3dAt(0)) &&
                    polyline.IsPointInPolyline(plLine.GetPoint3dAt(1)) &&
                    polyline.IsPointInPolyline(plLine.GetPoint3dAt(2)) &&
                    polyline.IsPointInPolyline(plLine.GetPoint3dAt(3));

                vide = !polyline.IsPointInPolyline(plLine.GetPoint3dAt(0)) &&
                    !polyline.IsPointInPolyline(plLine.GetPoint3dAt(1)) &&
                    !polyline.IsPointInPolyline(plLine.GetPoint3dAt(2)) &&
                    !polyline.IsPointInPolyline(plLine.GetPoint3dAt(3));
            }

            // The outline is a temporary entity outside the database, so it is disposed here.
            plLine.Dispose();

            if (forIsland)
            {
                return (ptColl.Count <= 0) && !contenu;
            }

            // The non-short-circuit & evaluates every operand; with fill true, vide is false, so
            // the zone result means crossing-free and fully inside.
            return (ptColl.Count <= 0) & contenu & fill & !vide;
        }

        /// <summary>
        /// True when the text's outline crosses no other text's outline. Texts with the same
        /// ObjectId are skipped, so the list may contain the text itself. Only crossings count: an
        /// outline lying wholly within another yields no intersection points.
        /// </summary>
        private bool IsNotTexteOverTexts(List<MText> textsZones, MText mText)
        {
            var notIntersecting = true;
            var pointsC = new Point3dCollection();

            var plLine = PolylineUtils.CreatePolylineFrom(mText, mText.GetWcsAngle(), true, 0);

            foreach (var mTextZone in textsZones)
            {
                if (!mText.ObjectId.Equals(mTextZone.ObjectId))
                {
                    var plText = PolylineUtils.CreatePolylineFrom(mTextZone, mTextZone.GetWcsAngle(), true, 0);

                    pointsC.Clear();
                    plLine.IntersectWith(plText, Intersect.OnBothOperands, pointsC, IntPtr.Zero, IntPtr.Zero);

                    plText.Dispose();
                    if (pointsC.Count > 0)
                    {
                        notIntersecting = false;
                        break;
                    }
                }
            }

            plLine.Dispose();

            return notIntersecting;
        }

        /// <summary>
        /// Merges the given texts into a single text.
        /// </summary>
        /// <param name="database">Drawing database.</param>
        /// <param name="textsId">Ids of texts to be merged.</param>
        public void Merge(Database database, List<ObjectId> textsId)
        {
            _fc1Logger.Information(FC1LoggerForWhat.None, "TextService/Merge");

            using (var transaction = database.TransactionManager.StartTransaction())
            {
                var blockTable = (BlockTable)transaction.GetObject(database.BlockTableId, OpenMode.ForRead);
                var btr = transaction.GetObject(blockTable[BlockTableRecord.ModelSpace], OpenMode.ForWrite) as BlockTableRecord;

                MergeTexts(transaction, btr, textsId);

                transaction.Commit();
            }
        }

        /// <summary>
        /// Builds one MText from the listed texts. GetPosAndMessageFromTexts erases the sources and
        /// returns the joined string and the average position. textsId must not be empty, because
        /// the first id supplies the style.
        /// </summary>
        private void MergeTexts(Transaction transaction, BlockTableRecord blockTableRecord, List<ObjectId> textsId)
        {
            var totalText = GetPosAndMessageFromTexts(textsId, transaction, out var position);
            // openErased true is needed because the first source was erased moments earlier.
            var original = transaction.GetObject(textsId[0], OpenMode.ForRead, true) as MText;
            var mText = new MText();
            if (original != null)
            {
                // CopyFrom takes over the first MText's properties; contents and location are
                // replaced below.
                mText.CopyFrom(original);
            }
            else
            {
                // A DBText first source lends only its layer, height and colour.
                var dbText = transaction.GetObject(textsId[0], OpenMode.ForRead, true) as DBText;
                if (dbText != null)
                {
                    mText.Layer = dbText.Layer;
                    mText.TextHeight = dbText.Height;
                    mText.Color = dbText.Color;
                }
            }

            mText.Contents = totalText;

            mText.Location = position;

            if (blockTableRecord != null)
            {
                blockTableRecord.AppendEntity(mText);
            }

            transaction.AddNewlyCreatedDBObject(mText, true);
        }

        /// <summary>
        /// Collects the ZONING MText and DBText in btr whose insertion point lies inside the
        /// polyline, and merges them only when at least two are found.
        /// </summary>
        private void PolylineMergeTexts(Transaction transaction, BlockTableRecord btr, Polyline polyline)
        {
            var textsId = new List<ObjectId>();
            foreach (var id in btr)
            {
                // An entity cannot be both MText and DBText, so each id is added at most once.
                var mText = transaction.GetObject(id, OpenMode.ForRead) as MText;
                if (mText != null && polyline.IsPointInPolyline(mText.Location) && mText.Layer == "ZONING")
                {
                    textsId.Add(id);
                }

                var dbText = transaction.GetObject(id, OpenMode.ForRead) as DBText;
                if (dbText != null && polyline.IsPointInPolyline(dbText.Position) && dbText.Layer == "ZONING")
                {
                    textsId.Add(id);
                }
            }

            if (textsId.Count > 1)
            {
                this.MergeTexts(transaction, btr, textsId);
            }
        }

        /// <summary>
        /// For each polyline edge, in SortByAngleAndLength order, adds a point at the centre of the
        /// strip between the edge and the nearest opposite boundary or island vertex, using the
        /// edge's angle. With WithSupplementalPoints it also steps along the edge from that centre
        /// to add more points. Without withAngles, only edges whose folded angle rounds to 0 add
        /// the centre point.
        /// </summary>
        private List<(Point3d, double)> SearchPossiblePoints(MText mText, Polyline polyline, List<Polyline> islandsList, Matrix3d ucsMatrix, bool WithSupplementalPoints, bool withAngles = true)
        {
            var listPointAngle = new List<(Point3d, double)>();
            var acplUcs = new Plane(Point3d.Origin, Vector3d.ZAxis);

            var npoints = polyline.NumberOfVertices;
            var p0 = polyline.GetPoint3dAt(0);
            // An outline stored with a repeated last vertex would give a zero-length edge, so that
            // duplicate is dropped.
            if (p0.IsEqualTo(polyline.GetPoint3dAt(npoints - 1)))
            {
                npoints = npoints - 1;
            }

            CoordinateSystem3d cs = ucsMatrix.CoordinateSystem3d;
            var vecX = cs.Xaxis;

            var angleUcs = vecX.AngleOnPlane(acplUcs);
            var sortedIndexes = new List<int>();
            for (var i = 0; i < npoints; i++)
            {
                sortedIndexes.Add(i);
            }

            SortByAngleAndLength(polyline, sortedIndexes, angleUcs);

            var minlen = 0.01;

            foreach (var i in sortedIndexes)
            {
                var indexnextPoint = i + 1;
                // The edge from the last vertex wraps to vertex 0.
                if (indexnextPoint >= polyline.NumberOfVertices)
                {
                    indexnextPoint = 0;
                }

                var point1 = polyline.GetPoint3dAt(i);
                var point2 = polyline.GetPoint3dAt(indexnextPoint);

                var d1 = polyline.GetDistAtPoint(point1);
                var d2 = polyline.GetDistAtPoint(point2);
                // The distance at vertex 0 is 0, so for the closing edge the end distance becomes
                // the full length, keeping the midpoint on that edge.
                if (d2 <= 0.0)
                {
                    d2 = polyline.Length;
                }

                var pmid = polyline.GetPointAtDist((d1 + d2) / 2);

                vecX = point1.GetVectorTo(point2);
                vecX = vecX.GetPerpendicularVector();

                // The edge's perpendicular is flipped when a point 0.01 off the midpoint along it
                // lies outside, so direction points into the zone.
                var direction = vecX.GetNormal();
                if (!polyline.IsPointInPolyline(pmid + (direction * minlen)))
                {
                    direction = direction.Negate();
                }

                // Distances from the start, middle and end of the edge to where the inward ray
                // meets the polyline; the shortest becomes the strip depth.
                var distNorm = polyline.GetPointNearAtIntersectPolyAndDirection(direction, point1);
                var distNorm2 = polyline.GetPointNearAtIntersectPolyAndDirection(direction, pmid);
                var distNorm3 = polyline.GetPointNearAtIntersectPolyAndDirection(direction, point2);

                var distance = Math.Min(Math.Min(point1.DistanceTo(distNorm), pmid.DistanceTo(distNorm2)), point2.DistanceTo(distNorm3));

                var line = new Line(point1, point2);

                foreach (var islandPolyline in islandsList)
                {
                    // Each island vertex can shorten the depth to its distance from the edge's
                    // line, measured along direction.
                    for (var y = 0; y < islandPolyline.NumberOfVertices; y++)
                    {
                        var nearestPoint = line.GetClosestPointTo(islandPolyline.GetPoint3dAt(y), direction, true);
                        distance = Math.Min(distance, nearestPoint.DistanceTo(islandPolyline.GetPoint3dAt(y)));
                    }
                }

                line.Dispose();

                // distNorm3 is reused as the far corner opposite point1: the end of the edge
                // pushed inward by the depth.
                distNorm3 = point2 + direction * distance;

                vecX = point1.GetVectorTo(point2);

                // The edge angle in the world XY plane plus the UCS angle is wrapped to [0, 2π].
                // It is turned by π when it falls in (π/2, 3π/2], then wrapped again. Example:
                // 135° becomes 315°, while 45° stays 45°.
                var angle = vecX.AngleOnPlane(acplUcs);
                angle += angleUcs;

                if (angle < 0)
                {
                    angle += 2 * Math.PI;
                }

                if (angle > (2 * Math.PI))
                {
                    angle -= 2 * Math.PI;
                }

                if (angle > (Math.PI / 2) && angle <= ((3 * Math.PI) / 2))
                {
                    angle += Math.PI;
                }

                if (angle > (2 * Math.PI))
                {
                    angle -= 2 * Math.PI;
                }

                // Midpoint of the diagonal from point1 to the far corner, which is the centre of
                // the strip. Example: edge (0,0)-(10,0) with depth 4 gives far corner (10,4) and
                // point (5,2).
                var pt = point1 + point1.GetVectorTo(distNorm3) / 2;

                if (withAngles || Math.Round(Math.Abs(angle), 6) <= 0)
                {
                    listPointAngle.Add((pt, angle));
                }

                if (WithSupplementalPoints)
                {
                    // Supplemental points use the edge angle plus the UCS angle, without the π
                    // turn above.
                    vecX = point1.GetVectorTo(point2);

                    angle = vecX.AngleOnPlane(acplUcs);
                    angle += angleUcs;
                    var unit = GetStepFromUnits(mText.Database);

                    var distanceMult = unit;

                    var boolGo = true;
                    // Steps outward one unit at a time in both edge directions. A point counts if
                    // it is inside and at least half the text height from the boundary. The walk
                    // stops at the first step where neither side counts.
                    while (boolGo)
                    {
                        var isFound = false;

                        vecX = point1.GetVectorTo(point2);
                        var vector = vecX.GetNormal() * distanceMult;

                        if (polyline.IsPointInPolyline(pt - vector))
                        {
                            var po = polyline.GetClosestPointTo(pt - vector, false);
                            if (po.DistanceTo(pt - vector) >= (mText.TextHeight / 2))
                            {
                                listPointAngle.Add((pt - vector, angle));
                                isFound = true;
                            }
                        }

                        if (polyline.IsPointInPolyline(pt + vector))
                        {
                            var po = polyline.GetClosestPointTo(pt + vector, false);
                            if (po.DistanceTo(pt + vector) >= (mText.TextHeight / 2))
                            {
                                listPointAngle.Add((pt + vector, angle));
                                isFound = true;
                            }
                        }

                        distanceMult += unit;

                        if (!isFound)
                        {
                            boolGo = false;
                        }
                    }
                }
            }

            return listPointAngle;
        }

        /// <summary>
        /// Like IsNotTexteOverTexts, but returns every text whose outline crosses this one instead
        /// of stopping at the first.
        /// </summary>
        private List<MText> SearchTextesOverText(List<MText> textsZones, MText mText)
        {
            var overtextesLst = new List<MText>();
            var pointsC = new Point3dCollection();

            var plLine = PolylineUtils.CreatePolylineFrom(mText, mText.GetWcsAngle(), true, 0);

            foreach (var mTextZone in textsZones)
            {
                if (!mText.ObjectId.Equals(mTextZone.ObjectId))
                {
                    var plText = PolylineUtils.CreatePolylineFrom(mTextZone, mTextZone.GetWcsAngle(), true, 0);

                    pointsC.Clear();
                    plLine.IntersectWith(plText, Intersect.OnBothOperands, pointsC, IntPtr.Zero, IntPtr.Zero);
                    plText.Dispose();

                    if (pointsC.Count > 0)
                    {
                        overtextesLst.Add(mTextZone);
                    }
                }
            }

            plLine.Dispose();

            return overtextesLst;
        }

        /// <summary>
        /// Resizes and moves a text while keeping its width-to-height ratio: width = textHeight *
        /// ratio, so height 2 and ratio 3 give width 6. The text is upgraded to write for the
        /// changes and downgraded again, so callers pass texts opened for read.
        /// </summary>
        private void SetTextSizeAndPosition(MText mText, double textHeight, double ratio, Point3d position, double angle, bool angleInUcs = true)
        {
            var width = textHeight * ratio;

            mText.UpgradeOpen();
            // The first call on a text switches it to a single dynamic column with no gutter and
            // no auto height; later calls find DynamicColumns set and skip this.
            if (mText.ColumnType != ColumnType.DynamicColumns)
            {
                if (mText.Width <= 0)
                {
                    mText.Width = width;
                }

                mText.ColumnType = ColumnType.DynamicColumns;
                mText.ColumnAutoHeight = false;
                mText.ColumnCount = 1;
                mText.ColumnGutterWidth = 0;
            }

            mText.TextHeight = textHeight;
            mText.ColumnWidth = width;
            mText.Width = width;
            mText.Location = position;
            // With angleInUcs true, the angle becomes the Rotation directly.
            if (angle == 0 | angleInUcs)
            {
                mText.Rotation = angle;
            }
            else
            {
                mText.Direction = new Vector3d(Math.Cos(angle), Math.Sin(angle), 0);
                var pt = new Point3d(mText.Location.X + Math.Cos(angle), mText.Location.Y + Math.Sin(angle), 0);
                mText.Direction = pt.GetAsVector();
            }

            mText.DowngradeOpen();
        }

        /// <summary>
        /// Orders edge indexes by how close each edge runs to the UCS X direction, folding its
        /// angle into [0, π/2] as a deviation from horizontal. Ties go to the longer edge, then to
        /// the smaller unfolded angle. Example: edges at 0° (length 5), 90° (length 10) and 180°
        /// (length 8) sort as 180°, 0°, 90°, since 0° and 180° both fold to 0.
        /// </summary>
        private void SortByAngleAndLength(Polyline polyline, List<int> sortedIndexList, double ucsAngle)
        {
            sortedIndexList.Sort(
            delegate(int indexPoint1, int indexPoint2)
            {
                var indexnextPointT1 = indexPoint1 + 1;
                if (indexnextPointT1 >= polyline.NumberOfVertices)
                {
                    indexnextPointT1 = 0;
                }

                var lineLength1 = polyline.GetPoint3dAt(indexPoint1).DistanceTo(polyline.GetPoint3dAt(indexnextPointT1));
                var lineAngle1 = polyline.GetPoint3dAt(indexPoint1).GetVectorTo(polyline.GetPoint3dAt(indexnextPointT1)).AngleOnPlane(new Plane(Point3d.Origin, polyline.Normal));
                lineAngle1 = lineAngle1 - ucsAngle;
                var inialLineAngle1 = lineAngle1;
                // Removes multiples of π, so opposite directions compare equal.
                while (lineAngle1 > Math.PI)
                {
                    lineAngle1 = lineAngle1 - Math.PI;
                }

                if (lineAngle1 > (Math.PI / 2))
                {
                    lineAngle1 = Math.Abs(lineAngle1 - Math.PI);
                }

                // Rounding to six decimals makes nearly parallel edges tie, so the length rule
                // decides.
                lineAngle1 = Math.Round(lineAngle1, 6);

                var indexnextPointT2 = indexPoint2 + 1;
                if (indexnextPointT2 >= polyline.NumberOfVertices)
                {
                    indexnextPointT2 = 0;
                }

                var lineLength2 = polyline.GetPoint3dAt(indexPoint2).DistanceTo(polyline.GetPoint3dAt(indexnextPointT2));
                var lineAngle2 = polyline.GetPoint3dAt(indexPoint2).GetVectorTo(polyline.GetPoint3dAt(indexnextPointT2)).AngleOnPlane(new Plane(Point3d.Origin, polyline.Normal));
                lineAngle2 = lineAngle2 - ucsAngle;
                var inialLineAngle2 = lineAngle2;
                while (lineAngle2 > Math.PI)
                {
                    lineAngle2 = lineAngle2 - Math.PI;
                }

                if (lineAngle2 > (Math.PI / 2))
                {
                    lineAngle2 = Math.Abs(lineAngle2 - Math.PI);
                }

                lineAngle2 = Math.Round(lineAngle2, 6);

                if (lineAngle1 < lineAngle2)
                {
                    return -1;
                }

                if (lineAngle1 > lineAngle2)
                {
                    return 1;
                }

                if (lineLength2 < lineLength1)
                {
                    return -1;
                }

                if (lineLength2 > lineLength1)
                {
                    return 1;
                }

                return inialLineAngle1.CompareTo(inialLineAngle2);
            });
        }

        /// <summary>
        /// Gives every zone text the same height, keeping its location, rotation and recorded
        /// ratio. Each zone's text must have an entry in originalsWidthRatio.
        /// </summary>
        private void UpdateTexts2LowerSize(Zoning zoning, Transaction transaction, Database database, double size, Dictionary<ObjectId, double> originalsWidthRatio)
        {
            foreach (var z in zoning.Zones)
            {
                var objIdText = database.GetObjectId(z.TextId);
                var text = (MText)transaction.GetObject(objIdText, OpenMode.ForRead);

                SetTextSizeAndPosition(
                    text,
                    size,
                    originalsWidthRatio[objIdText],
                    text.Location,
                    text.Rotation);
            }
        }

        /// <summary>
        /// Changes text style height independently of width.
        /// </summary>
        /// <param name="database">Drawing database</param>
        public void ChangeStyleHeight(Database database)
        {
            _fc1Logger.Information(FC1LoggerForWhat.None, "TextService/ChangeStyleHeight");

            using (var transaction = database.TransactionManager.StartTransaction())
            {
                // Returns without committing if the current style id is not a
                // TextStyleTableRecord; disposing the uncommitted transaction aborts it.
                if (transaction.GetObject(database.Textstyle, OpenMode.ForWrite) is not TextStyleTableRecord textStyleTableRecord) return;

                // Only a style whose text size is below 0.001 in magnitude is changed; a style
                // with a size already set is left alone.
                if (Math.Abs(textStyleTableRecord.TextSize) < 0.001)
                {
                    // The height is picked per insertion unit, with metres using DefaultTextSize.
                    // Units with no branch, Unitless among them, leave the size at zero.
                    if (database.Insunits.Equals(UnitsValue.Meters))
                    {
                        textStyleTableRecord.TextSize = DefaultTextSize;
                    }
                    else if (database.Insunits.Equals(UnitsValue.Millimeters))
                    {
                        textStyleTableRecord.TextSize = 750;
                    }
                    else if (database.Insunits.Equals(UnitsValue.Centimeters))
                    {
                        textStyleTableRecord.TextSize = 75;
                    }
                    else if (database.Insunits.Equals(UnitsValue.Kilometers))
                    {
                        textStyleTableRecord.TextSize = 0.00075;
                    }
                    else if (database.Insunits.Equals(UnitsValue.MicroInches))
                    {
                        textStyleTableRecord.TextSize = 29527559.055;
                    }
                    else if (database.Insunits.Equals(UnitsValue.Mils))
                    {
                        textStyleTableRecord.TextSize = 29527.559025;
                    }
                    else if (database.Insunits.Equals(UnitsValue.Angstroms))
                    {
                        textStyleTableRecord.TextSize = 7500000000;
                    }
                    else if (database.Insunits.Equals(UnitsValue.Nanometers))
                    {
                        textStyleTableRecord.TextSize = 750000000;
                    }
                    else if (database.Insunits.Equals(UnitsValue.Microns))
                    {
                        textStyleTableRecord.TextSize = 750000;
                    }
                    else if (database.Insunits.Equals(UnitsValue.Decimeters))
                    {
                        textStyleTableRecord.TextSize = 7.5;
                    }
                    else if (database.Insunits.Equals(UnitsValue.Dekameters))
                    {
                        textStyleTableRecord.TextSize = 0.07500000000000001;
                    }
                    else if (database.Insunits.Equals(UnitsValue.Hectometers))
                    {
                        textStyleTableRecord.TextSize = 0.0075;
                    }
                    else if (database.Insunits.Equals(UnitsValue.Gigameters))
                    {
                        textStyleTableRecord.TextSize = 7.500000000000001E-10;
                    }
                    else if (database.Insunits.Equals(UnitsValue.Astronomical)) // 149597870700 mètres
                    {
                        textStyleTableRecord.TextSize = 5.01344034E-12;
                    }
                    else if (database.Insunits.Equals(UnitsValue.LightYears))
                    {
                        textStyleTableRecord.TextSize = 7.9276755E-17;
                    }
                    else if (database.Insunits.Equals(UnitsValue.Parsecs))
                    {
                        textStyleTableRecord.TextSize = 2.4305844749999998E-17;
                    }
                    else if (database.Insunits.Equals(UnitsValue.Miles))
                    {
                        textStyleTableRecord.TextSize = 0.00046602838500000004;
                    }
                    else if (database.Insunits.Equals(UnitsValue.Inches))
                    {
                        textStyleTableRecord.TextSize = 29.527559025000002;
                    }
                    else if (database.Insunits.Equals(UnitsValue.Yards))
                    {
                        textStyleTableRecord.TextSize = 0.8202099749999999;
                    }
                    else if (database.Insunits.Equals(UnitsValue.Feet))
                    {
                        textStyleTableRecord.TextSize = 2.460629925;
                    }
                }

                transaction.Commit();
            }
        }

        /// <summary>
        /// Copies a single MText or DBText into model space as a new ZONING entity, moved by
        /// transform. Any other object type adds nothing, though the transaction still commits.
        /// </summary>
        public void CopyTextFromXref(Database database, ObjectId id, Matrix3d transform)
        {
            _fc1Logger.Information(FC1LoggerForWhat.None, $"TextService/CopyTextFromXref id={id}");

            using var transaction = database.TransactionManager.StartTransaction();
            var colObj = new List<Entity>();

            var dbObject = transaction.GetObject(id, OpenMode.ForRead);

            if (dbObject is MText mText)
            {
                var clone = PseudoCloneMText(mText);
                clone.TransformBy(transform);
                colObj.Add(clone);
            }
            else if (dbObject is DBText dbText)
            {
                var clone = PseudoCloneDbText(dbText);
                clone.TransformBy(transform);
                colObj.Add(clone);
            }

            var btr = (BlockTableRecord)transaction.GetObject(SymbolUtilityServices.GetBlockModelSpaceId(database), OpenMode.ForWrite);
            CopyEntitiesToZoning(colObj, btr, transaction);

            transaction.Commit();
        }

        /// <summary>
        /// Builds a fresh MText with database defaults, taking from the source only its location,
        /// plain text, heights and attachment. It then switches to MiddleCenter with
        /// SetAttachmentMovingLocation. The colour is ByLayer (index 256) on layer ZONING, so the
        /// copy takes its colour from that layer.
        /// </summary>
        private MText PseudoCloneMText(MText mtext)
        {
            var newMText = new MText();
            newMText.SetDatabaseDefaults();
            newMText.Location = mtext.Location;
            // Text, not Contents, is copied, so inline formatting codes are dropped.
            newMText.Contents = mtext.Text;
            newMText.TextHeight = mtext.TextHeight;
            newMText.Height = mtext.Height;
            newMText.Attachment = mtext.Attachment;
            newMText.SetAttachmentMovingLocation(AttachmentPoint.MiddleCenter);
            newMText.Layer = "ZONING";
            newMText.ColorIndex = 256;
            return newMText;
        }

        /// <summary>
        /// Same approach for DBText: database defaults, then layer, position, string, alignment
        /// modes, height and ByLayer colour.
        /// </summary>
        private DBText PseudoCloneDbText(DBText text)
        {
            var newDBTextt = new DBText();
            newDBTextt.SetDatabaseDefaults();
            newDBTextt.Layer = "ZONING";
            newDBTextt.Position = text.Position;
            newDBTextt.TextString = text.TextString;
            newDBTextt.VerticalMode = text.VerticalMode;
            newDBTextt.HorizontalMode = text.HorizontalMode;
            newDBTextt.Height = text.Height;
            newDBTextt.ColorIndex = 256;
            newDBTextt.Height = text.Height;

            return newDBTextt;
        }

        /// <summary>
        /// Entities must be new and not yet in a database. Each is put on ZONING, appended to btr
        /// and registered with the transaction so the caller's commit keeps it.
        /// </summary>
        private void CopyEntitiesToZoning(List<Entity> colObj, BlockTableRecord btr, Transaction transaction)
        {
            foreach (var entity in colObj)
            {
                entity.Layer = "ZONING";
                btr.AppendEntity(entity);
                transaction.AddNewlyCreatedDBObject(entity, true);
            }
        }
    }
}
