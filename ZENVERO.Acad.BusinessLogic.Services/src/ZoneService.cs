/*
 * Builds and maintains drawing-side zones: each zone is a closed polyline with a text label,
 * turned into a coloured work hatch, an outline hatch on its own layer and, when asked, a
 * paper-space layout cloned from a template drawing. Zones are kept in the Zone model as handle
 * values (Handle.Value) and found again through DrawingUtils.GetObjectId, so each method that
 * edits a zone first resolves those handles in the caller's transaction. AddZone must run before
 * the other zone methods, since it fills every handle they read; GenerateLayout also needs the
 * outline polyline that AddZone creates. Rename, delete and invalidate work on the handles AddZone
 * recorded.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.DatabaseServices.Filters;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using ZENVERO.Acad.BusinessLogic.Services.Interfaces;
using ZENVERO.Acad.Utils;
using ZENVERO.BusinessLogic.Services;
using ZENVERO.BusinessLogic.Services.Interfaces;
using ZENVERO.BusinessLogic.Utils.Helpers;
using ZENVERO.Models.Dtos.Metadata;
using ZENVERO.Models.Models;
using BELNOVIK.Switch.Utils.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using Application = Autodesk.AutoCAD.ApplicationServices.Application;
using Point = System.Windows.Point;

namespace ZENVERO.Acad.BusinessLogic.Services
{
    /// <summary>
    /// Most public methods take the caller's Database and Transaction and never commit.
    /// ZoneHatchOnOff and CheckHasHatchOn open or find the drawing themselves and commit their own
    /// transaction.
    /// </summary>
    public class ZoneService : IZoneService
    {
        private readonly IZoneColorService _zoneColorService;
        private readonly IDrawingDisplayService _drawingDisplayService;
        private readonly IEventService _eventService;
        private readonly ILayoutService _layoutService;
        private readonly IFC1Logger _fc1Logger;
        private readonly IDrawingService _drawingService;


        public ZoneService(IZoneColorService zoneColorService, IDrawingDisplayService drawingDisplayService, IEventService eventService, ILayoutService layoutService, IFC1Logger fC1Logger, IDrawingService drawingService)
        {
            _zoneColorService = zoneColorService;
            _drawingDisplayService = drawingDisplayService;
            _eventService = eventService;
            _layoutService = layoutService;
            _fc1Logger = fC1Logger;
            _drawingService = drawingService;
        }


        /// <summary>
        /// Turns a selected label and polyline into a zone and adds it to zoning.Zones. The steps
        /// run in a fixed order. The label is normalised first, then the zone is built with the
        /// label's text as its name. A deleted zone is reused next, because zone.Id goes into the
        /// hatch layer names. The two hatches follow, then the events, and the zone is added to the
        /// list last.
        /// </summary>
        public void AddZone(Zoning zoning, Database database, Transaction transaction, MText text,  Polyline polyline, List<Entity> islands, EventHandler eventHandler)
        {
            _fc1Logger.Information(FC1LoggerForWhat.ZONE, $"ZoneService/AddZone zoning={zoning.Id}");
            // Model space is opened for write once here and passed to both hatch builders so they
            // can append entities.
            var modelBtr = (BlockTableRecord)transaction.GetObject(
                SymbolUtilityServices.GetBlockModelSpaceId(database), OpenMode.ForWrite);
            // Fewer than three vertices cannot enclose an area, so the method stops with an
            // ArgumentException before the drawing is changed.
            if (polyline.NumberOfVertices < 3)
            {
                throw new ArgumentException("Invalid polyline input");
            }

            // A label open for read is switched to write only for the edit and switched back, so
            // the caller's open mode is kept.
            var upgraded = !text.IsWriteEnabled;
            if (upgraded) text.UpgradeOpen();
            // remove multi spaces
            text.Contents = text.Contents
                .Replace("\r\n", " ")
                .Replace("\r", " ")
                .Replace("\n", " ")
                .Trim()
                .RemoveMultiSpaces();
            if (upgraded) text.DowngradeOpen();

            // The polyline is closed so that the loops appended to both hatches form a closed
            // boundary.
            if (!polyline.Closed)
            {
                polyline.UpgradeOpen();
                polyline.Closed = true;
                polyline.DowngradeOpen();
            }

            // Only handle values are stored, so the zone stays valid across sessions and is
            // resolved again later with DrawingUtils.GetObjectId.
            var zone = new Zone
            {
                Name = text.Contents,
                TextId = text.ObjectId.Handle.Value,
                PolylineId = polyline.ObjectId.Handle.Value,
                IslandsId = new List<long>(),
            };

            // Matching on the label handle means that adding a zone again with a label that
            // belongs to a deleted zone gives back the old Id and FolderId. Removing that entry
            // keeps the same label from being restored twice.
            var deletedZone = zoning.DeletedZones.FirstOrDefault(z => z.TextId == zone.TextId);
            if (deletedZone != null)
            {
                zone.Id = deletedZone.Id;
                zone.FolderId = deletedZone.FolderId;
                zoning.DeletedZones.Remove(deletedZone);
            }

            // No islands (null) is an empty list. IslandsId records every island passed in,
            // including those the hatch builders skip.
            islands ??= new List<Entity>();
            foreach (var island in islands)
            {
                zone.IslandsId.Add(island.ObjectId.Handle.Value);
            }

            // GenerateWorkHatch sets zone.WorkHatchId, which the lookup below depends on, so this
            // call has to come first.
            GenerateWorkHatch(zone, database, transaction, modelBtr, polyline, islands);

            GenerateOutlineHatch(zone, database, transaction, modelBtr, polyline, text, islands);

            // Events go on the label and the work hatch only, not on the outline hatch or the
            // polyline.
            var hatchId = DrawingUtils.GetObjectId(database, zone.WorkHatchId);

            _eventService.AddObjectEvents(transaction, text.ObjectId, eventHandler);
            _eventService.AddObjectEvents(transaction, hatchId, eventHandler);

            zoning.Zones.Add(zone);

            _fc1Logger.Information(FC1LoggerForWhat.ZONE, $"ZoneService/AddZone zone created={zone.Id}");
        }

        /// <summary>
        /// Adds a paper-space layout named "ZENVERO-Zone-" + zone.Id by copying the "FC-Layout"
        /// layout from the FC-Layout.dwg resource. The polyline passed to the viewport step is the
        /// outline polyline from GenerateOutlineHatch, not the zone's own polyline. If the template
        /// has no such layout, nothing is added and zone.LayoutId stays as it was.
        /// </summary>
        public void GenerateLayout(Zone zone, Database database, Transaction transaction)
        {
            _fc1Logger.Information(FC1LoggerForWhat.ZONE, $"ZoneService/GenerateLayout zone={zone.Id}");
            Polyline polyline = transaction.GetObject(DrawingUtils.GetObjectId(database, zone.OutlinePolylineId),
                OpenMode.ForWrite) as Polyline;

            // The template is read into a side database that has no document, and only reads are
            // done on it.
            Database fcLayoutDatabase = new Database(false, true);
            fcLayoutDatabase.ReadDwgFile(FileUtils.GetResourceFilePath("FC-Layout.dwg"), FileOpenMode.OpenForReadAndAllShare, true, "");
            string fcLayoutName = "FC-Layout";

            // The template transaction is only used for reads, which is why it is aborted at the
            // end rather than committed.
            var fcLayoutTransaction = fcLayoutDatabase.TransactionManager.StartTransaction();

            var fcLayoutDictionary = fcLayoutTransaction.GetObject(fcLayoutDatabase.LayoutDictionaryId, OpenMode.ForRead) as DBDictionary;

            if (fcLayoutDictionary != null && fcLayoutDictionary.Contains(fcLayoutName))
            {
                Layout fcLayout = (Layout)fcLayoutDictionary.GetAt(fcLayoutName).GetObject(OpenMode.ForRead);
                var blockTableRecord = (BlockTableRecord)fcLayoutTransaction.GetObject(fcLayout.BlockTableRecordId, OpenMode.ForRead);

                // Every entity in the template layout's block record is gathered so all of them
                // can be cloned into the new paper-space record in a single WblockCloneObjects
                // call.
                var ids = new ObjectIdCollection();
                foreach (ObjectId id in blockTableRecord)
                {
                    ids.Add(id);
                }

                var blockTable = (BlockTable)transaction.GetObject(database.BlockTableId, OpenMode.ForWrite);
                using (var copyTableRecord = new BlockTableRecord())
                {
                    // The suffix comes from the template's layout count minus one. For example, a
                    // template holding Model and FC-Layout gives 2 - 1 = 1, so the name is
                    // "*Paper_Space1".
                    int paperSpaceAddingNumber = fcLayoutDictionary.Count - 1;
                    copyTableRecord.Name = "*Paper_Space" + paperSpaceAddingNumber;
                    blockTable.Add(copyTableRecord);
                    transaction.AddNewlyCreatedDBObject(copyTableRecord, true);

                    // DuplicateRecordCloning.Ignore keeps the symbol records (layers, styles and
                    // so on) that the target drawing already has when cloning brings in records
                    // with the same names.
                    fcLayoutDatabase.WblockCloneObjects(ids, copyTableRecord.ObjectId, new IdMapping(), DuplicateRecordCloning.Ignore, false);

                    using (Layout copyLayout = new Layout())
                    {
                        copyLayout.LayoutName = "ZENVERO-Zone-" + zone.Id;
                        copyLayout.AddToLayoutDictionary(database, copyTableRecord.ObjectId);
                        transaction.AddNewlyCreatedDBObject(copyLayout, true);

                        // CopyFrom brings the template's layout settings, including its plot
                        // settings name, which GeneratePlotSettings then looks up.
                        copyLayout.CopyFrom(fcLayout);

                        zone.LayoutId = copyLayout.ObjectId.Handle.Value;

                        var copiedLayoutBtr = (BlockTableRecord)transaction.GetObject(copyLayout.BlockTableRecordId, OpenMode.ForWrite);

                        _layoutService.AddWatermark(database, transaction, copiedLayoutBtr);

                        GeneratePlotSettings(database, transaction, copyLayout, fcLayoutTransaction, fcLayoutDatabase);

                        GenerateLayoutViewport(zone, transaction, polyline, copyLayout);
                    }
                }
            }

            // The template transaction is aborted and disposed before the side database is
            // disposed, which is the required order.
            fcLayoutTransaction.Abort();
            fcLayoutTransaction.Dispose();
            fcLayoutDatabase.Dispose();
        }

        /// <summary>
        /// Sets up the layout's viewports to look at the outline polyline. Only viewports whose
        /// width/height ratio is within 0.1 of 0.58, 1.16 or 2.32 are changed. For example, a 120 ×
        /// 100 viewport has a ratio of 1.2, which is 0.04 from 1.16, so it matches. When several
        /// viewports match, each one is set up, and ViewportLayoutId ends up holding the last of
        /// them.
        /// </summary>
        private void GenerateLayoutViewport(Zone zone, Transaction transaction, Polyline polyline,
            Layout layout)
        {
            _fc1Logger.Information(FC1LoggerForWhat.ZONE, $"ZoneService/GenerateLayoutViewport zone={zone.Id}");
            var layoutBtr = (BlockTableRecord)transaction.GetObject(layout.BlockTableRecordId, OpenMode.ForWrite);
            foreach (ObjectId oi in layoutBtr)
            {
                if (transaction.GetObject(oi, OpenMode.ForWrite) is Viewport vp)
                {
                    if (Math.Abs(Math.Abs(vp.Width / vp.Height) - 0.58) < 0.1 || Math.Abs(Math.Abs(vp.Width / vp.Height) - 2.32) < 0.1 || Math.Abs(Math.Abs(vp.Width / vp.Height) - 1.16) < 0.1)
                    {
                        // The polyline must have at least four vertices. The diagonal 0→2 gives
                        // the view target at its midpoint, edge 0→1 gives the view height, and
                        // edge 0→3 gives the direction the twist angle is taken from.
                        var polylineGeometricExtent = new LineSegment3d(polyline.GetPoint3dAt(0),
                            polyline.GetPoint3dAt(2));
                        var lineSegment3D1 = new LineSegment3d(polyline.GetPoint3dAt(0),
                            polyline.GetPoint3dAt(1));
                        var lineSegment3D2 = new LineSegment3d(polyline.GetPoint3dAt(0),
                            polyline.GetPoint3dAt(3));
                        Vector3d v3 = lineSegment3D2.EndPoint - lineSegment3D2.StartPoint;
                        // The twist is the negated angle of edge 0→3 on the polyline's plane,
                        // which turns that edge to lie along the viewport's horizontal.
                        double viewTwist =
                            -v3.AngleOnPlane(new Plane(lineSegment3D2.StartPoint, polyline.Normal));
                        vp.ViewCenter = Point2d.Origin;
                        vp.ViewDirection = polyline.Normal;
                        vp.ViewTarget = polylineGeometricExtent.MidPoint;
                        vp.TwistAngle = viewTwist;
                        vp.ViewHeight = lineSegment3D1.Length;
                        zone.ViewportLayoutId = oi.Handle.Value;
                    }
                }
            };
        }

        /// <summary>
        /// Hides or shows one zone's work hatch through transparency, not through its layer. Off
        /// gives alpha 0, a fully transparent hatch. Otherwise the hatch gets the standard
        /// work-hatch opacity again. The drawing is opened through the drawing service, and a null
        /// document ends the call without changes.
        /// </summary>
        public void ZoneHatchOnOff(Zone zone, Folder folder, bool Off)
        {
            _fc1Logger.Information(FC1LoggerForWhat.ZONE, $"ZoneService/ZoneHatchOnOff zone={zone.Id} off={Off}");
            var drawingPath = folder.Zoning.DrawingFile.FullName;
            var document = _drawingService.OpenDwg(drawingPath, false);
            if (document == null)
            {
                return;
            }

            using (document.LockDocument())
            {
                var database = document.Database;
                using (var transaction = database.TransactionManager.StartTransaction())
                {
                    var hatch =
                        transaction.GetObject(DrawingUtils.GetObjectId(database, zone.WorkHatchId),
                            OpenMode.ForWrite) as Hatch;

                    byte transparency = 0;

                    if (!Off)
                    {
                        transparency = ColorUtils.GetTransparencyRateFromOpacityString(Constants.WorkHatchTransparency);
                    }

                    hatch.Transparency = new Transparency(transparency);

                    transaction.Commit();
                }

                document.Editor.UpdateScreen();
            }
        }

        /// <summary>
        /// The overload for several zones switches each zone's work-hatch layer on or off instead
        /// of changing hatch transparency. It returns early if the folder, its zoning or its
        /// drawing file is missing, or if the zoning has no zones.
        /// </summary>
        public void ZoneHatchOnOff(List<Zone> zones, Folder folder, bool off)
        {
            _fc1Logger.Information(FC1LoggerForWhat.ZONE, $"ZoneService/ZoneHatchOnOff multiple off={off}");
            if (folder == null || folder.Zoning == null || !folder.Zoning.DrawingFile.Exists || !folder.Zoning.Zones.Any())
            {
                return;
            }

            var drawingPath = folder.Zoning.DrawingFile.FullName;

            var document = _drawingService.OpenDwg(drawingPath, false);
            if (document == null)
            {
                return;
            }

            using (document.LockDocument())
            {
                var database = document.Database;
                using (var transaction = database.TransactionManager.StartTransaction())
                {
                    // Each zone's WorkHatchLayerId is resolved. A handle that does not resolve to
                    // a LayerTableRecord is skipped, so one stale zone does not stop the others.
                    foreach (var zone in zones)
                    {
                        var workHatchLayer =
                            transaction.GetObject(DrawingUtils.GetObjectId(database, zone.WorkHatchLayerId),
                                OpenMode.ForWrite) as LayerTableRecord;
                        if (workHatchLayer != null)
                        {
                            LayerUtils.SetOnOff(workHatchLayer, off);
                        }
                    }

                    transaction.Commit();
                }

                document.Editor.UpdateScreen();
            }
        }

        /// <summary>
        /// Returns true only when no zone's work-hatch layer is switched off. Any single layer that
        /// is off makes the result false. Layers that cannot be resolved count as on. This method
        /// finds the drawing with DrawingUtils.IsOpen rather than the drawing service, and a
        /// missing folder, file, zone list or document returns false.
        /// </summary>
        public bool CheckHasHatchOn(Folder folder)
        {
            _fc1Logger.Information(FC1LoggerForWhat.ZONE, $"ZoneService/CheckHasHatchOn multiple folder={folder?.Id}");
            if (folder == null || folder.Zoning == null || !folder.Zoning.DrawingFile.Exists || !folder.Zoning.Zones.Any())
            {
                return false;
            }

            var document = DrawingUtils.IsOpen(folder.Zoning.DrawingFile.FullName);
            if (document == null)
            {
                return false;
            }

            var hasHatchOn = true;
            using (document.LockDocument())
            {
                var database = document.Database;
                using (var transaction = database.TransactionManager.StartTransaction())
                {
                    foreach (Zone zone in folder.Zoning.Zones)
                    {
                        var workHatchLayer =
                            transaction.GetObject(DrawingUtils.GetObjectId(database, zone.WorkHatchLayerId),
                                OpenMode.ForWrite) as LayerTableRecord;
                        if (workHatchLayer != null && workHatchLayer.IsOff)
                        {
                            hasHatchOn = false;
                        }
                    }

                    transaction.Commit();
                }
            }

            return hasHatchOn;
        }

        /// <summary>
        /// Gives the work hatch colour as "#AARRGGBB", each part two hex digits, with the hatch
        /// transparency alpha first. For example, alpha 76 with pure red gives "#4CFF0000". Returns
        /// null when the handle does not resolve to a hatch.
        /// </summary>
        public string GetColor(Database database, Transaction transaction, Zone zone)
        {
            _fc1Logger.Information(FC1LoggerForWhat.ZONE, $"ZoneService/GetColor zone={zone.Id}");
            var hatch = transaction.GetObject(DrawingUtils.GetObjectId(database, zone.WorkHatchId), OpenMode.ForWrite) as Hatch;
            if (hatch == null)
            {
                return null;
            }

            return $"#{hatch.Transparency.Alpha:X2}{hatch.Color.ColorValue.R:X2}{hatch.Color.ColorValue.G:X2}{hatch.Color.ColorValue.B:X2}";
        }

        /// <summary>
        /// Returns the zone polyline's vertices in UCS coordinates, each made relative to the
        /// extents of the sector hatch by GeometryUtils.PointRelativeTo. It returns null when the
        /// sector hatch cannot be found.
        /// </summary>
        public List<PointDto> GetCoordinate(Database database, Transaction transaction, Zoning zoning, Zone zone)
        {
            _fc1Logger.Information(FC1LoggerForWhat.ZONE, $"ZoneService/GetCoordinate zone={zone.Id}");
            var sectorHatch = transaction.GetObject(DrawingUtils.GetObjectId(database, zoning.Sector.HatchId), OpenMode.ForRead) as Hatch;
            if (sectorHatch == null)
            {
                return null;
            }

            var sectorExtents = sectorHatch.GeometricExtents;
            var points = GeometryUtils.GetPolylinePoints(transaction, DrawingUtils.GetObjectId(database, zone.PolylineId), DrawingUtils.GetUcsMatrix(database))
                .Select(point => GeometryUtils.PointRelativeTo(point, sectorExtents))
                .Select(point => new PointDto { X = point.X, Y = point.Y })
                .ToList();
            return points;
        }

        /// <summary>
        /// Gives one point list per stored island handle, in the order of zone.IslandsId and made
        /// relative to the sector extents like GetCoordinate. Returns null, not an empty list, when
        /// the zone has no islands or the sector hatch is missing.
        /// </summary>
        public List<List<PointDto>> GetislandsCoordinate(Database database, Transaction transaction, Zoning zoning, Zone zone)
        {
            _fc1Logger.Information(FC1LoggerForWhat.ZONE, $"ZoneService/GetislandsCoordinate zone={zone.Id}");
            if (zone.IslandsId == null || zone.IslandsId.Count < 1)
            {
                return null;
            }

            var sectorHatch = transaction.GetObject(DrawingUtils.GetObjectId(database, zoning.Sector.HatchId), OpenMode.ForRead) as Hatch;
            if (sectorHatch == null)
            {
                return null;
            }

            var sectorExtents = sectorHatch.GeometricExtents;

            List<List<PointDto>> islands = new List<List<PointDto>>();

            foreach (var islandId in zone.IslandsId)
            {
                var points = GeometryUtils.GetPolylinePoints(transaction, DrawingUtils.GetObjectId(database, islandId), DrawingUtils.GetUcsMatrix(database))
                .Select(point => GeometryUtils.PointRelativeTo(point, sectorExtents))
                .Select(point => new PointDto { X = point.X, Y = point.Y })
                .ToList();

                islands.Add(points);
            }

            return islands;
        }

        public TextCoordinatesDto GetTextCoordinate(Database database, Transaction transaction, Zoning zoning, Zone zone)
        {
            _fc1Logger.Information(FC1LoggerForWhat.ZONE, $"ZoneService/GetislandsCoordinate GetTextCoordinate={zone.Id}");
            var sectorHatch = transaction.GetObject(DrawingUtils.GetObjectId(database, zoning.Sector.HatchId), OpenMode.ForRead) as Hatch;
            if (sectorHatch == null)
            {
                return null;
            }

            var sectorExtents = sectorHatch.GeometricExtents;
            // The label entity itself is transformed by the UCS matrix before its extents are
            // read, so its box is in the same frame as the polyline points that GetCoordinate
            // returns.
            var mText = transaction.GetObject(DrawingUtils.GetObjectId(database, zone.TextId), OpenMode.ForWrite) as MText;
            mText.TransformBy(DrawingUtils.GetUcsMatrix(database));
            var textExtents = mText.GeometricExtents;

            var pointMin = GeometryUtils.PointRelativeTo(new Point(textExtents.MinPoint.X, textExtents.MinPoint.Y), sectorExtents);
            var pointMax = GeometryUtils.PointRelativeTo(new Point(textExtents.MaxPoint.X, textExtents.MaxPoint.Y), sectorExtents);
            // The centre is MinPoint plus half the vector to MaxPoint. For extents (0,0)–(10,4)
            // that gives (5,2).
            var textCenter = textExtents.MinPoint + textExtents.MinPoint.GetVectorTo(textExtents.MaxPoint) / 2;
            var vectorMid = GeometryUtils.PointRelativeTo(new Point(textCenter.X, textCenter.Y), sectorExtents);

            // Width, height and font size are sizes rather than positions, so they use the
            // distance converters and not PointRelativeTo.
            var textWidth = GeometryUtils.DistanceXRelativeTo(textExtents.MaxPoint.X - textExtents.MinPoint.X, sectorExtents);
            var textHeight = GeometryUtils.DistanceYRelativeTo(textExtents.MaxPoint.Y - textExtents.MinPoint.Y, sectorExtents);
            var fontSize = GeometryUtils.DistanceYRelativeTo(mText.TextHeight, sectorExtents);

            return new TextCoordinatesDto
            {
                XMin = pointMin.X,
                YMin = pointMin.Y,
                XMax = pointMax.X,
                YMax = pointMax.Y,
                XMid = vectorMid.X,
                YMid = vectorMid.Y,
                Width = textWidth,
                Height = textHeight,
                FontSize = fontSize
            };
        }

        /// <summary>
        /// Opens the zoning drawing through the drawing service and zooms on the zone's own
        /// polyline, not on the outline polyline. A null document ends the call.
        /// </summary>
        public void ZoomOnZone(Zone zone, Folder folder)
        {
            _fc1Logger.Information(FC1LoggerForWhat.ZONE, $"ZoneService/ZoomOnZone zone={zone.Id}");
            var zoneHandle = zone.PolylineId;
            var drawingPath = folder.Zoning.DrawingFile.FullName;
            var document = _drawingService.OpenDwg(drawingPath, false);
            if (document == null)
            {
                return;
            }

            var id = DrawingUtils.GetObjectId(document.Database, zoneHandle);
            _drawingDisplayService.ZoomOnObject(document, id);
        }

        /// <summary>
        /// Builds the outline hatch on a layer named "ZENVERO-OutH-Zone-&lt;cleaned
        /// name&gt;-&lt;id&gt;". Its outer loop is a polyline that GeometryUtils.CreatePngPolyline
        /// builds from the label and the zone polyline using Constants.DefaultMargin. The zone
        /// polyline and each valid island are added as inner loops, so the filled area lies between
        /// the outline and the zone.
        /// </summary>
        private void GenerateOutlineHatch(Zone zone, Database database, Transaction transaction,
            BlockTableRecord modelBtr, Polyline polyline, MText text, List<Entity> islands)
        {
            _fc1Logger.Information(FC1LoggerForWhat.ZONE, $"ZoneService/GenerateOutlineHatch Zone={zone.Id}");
            ObjectId hatchLayerId1 = LayerUtils.CreateLayer(database, transaction,
                $"ZENVERO-OutH-Zone-{zone.Name.CleanFileNameAndAccents()}-{zone.Id}", true, true);
            zone.OutlineHatchLayerId = hatchLayerId1.Handle.Value;
            ObjectIdCollection objectIdCollection1 = new ObjectIdCollection();
            objectIdCollection1.Add(polyline.ObjectId);
            Polyline pngPolyline = GeometryUtils.CreatePngPolyline(transaction, text.ObjectId, objectIdCollection1, false, zone, Constants.DefaultMargin);

            // The generated outline polyline is given the opacity string "100" and the outline
            // layer before it is added to model space. Its handle is stored as OutlinePolylineId,
            // which GenerateLayout and DeleteZone use.
            pngPolyline.Transparency = new Transparency(ColorUtils.GetTransparencyRateFromOpacityString("100"));
            pngPolyline.LayerId = hatchLayerId1;
            ObjectId outlinePolylineId = modelBtr.AppendEntity(pngPolyline);
            zone.OutlinePolylineId = outlinePolylineId.Handle.Value;
            transaction.AddNewlyCreatedDBObject(pngPolyline, true);
            Hatch hatch = new Hatch();
            hatch.Normal = pngPolyline.Normal;
            hatch.SetHatchPattern(HatchPatternType.PreDefined, "SOLID");
            hatch.LayerId = hatchLayerId1;
            string transparencyRate = Constants.ZoneHatchTransparency;
            hatch.Color = new ColorConverter().ConvertFromString(Constants.ZoneHatchColor) as Color;
            hatch.Transparency = new Transparency(ColorUtils.GetTransparencyRateFromOpacityString(transparencyRate));
            // The hatch is appended and added to the transaction before Associative is set and the
            // loops are appended by ObjectId. AutoCAD needs the hatch to be in the database for
            // associative loops.
            zone.OutlineHatchId = modelBtr.AppendEntity(hatch).Handle.Value;
            transaction.AddNewlyCreatedDBObject(hatch, true);
            hatch.Associative = true;
            ObjectIdCollection objectIdCollection2 = new ObjectIdCollection();
            objectIdCollection2.Add(outlinePolylineId);
            hatch.AppendLoop(HatchLoopTypes.External, objectIdCollection2);
            ObjectIdCollection objectIdCollection3 = new ObjectIdCollection();
            objectIdCollection3.Add(polyline.ObjectId);
            hatch.AppendLoop(HatchLoopTypes.Default, objectIdCollection3);

            // Only polylines with three or more vertices become loops. Other entities are skipped
            // here, although their handles are still in zone.IslandsId.
            foreach (Entity island in islands)
            {
                if (!(island is Polyline innerPolyline) || innerPolyline.NumberOfVertices < 3)
                {
                    continue;
                }

                if (!innerPolyline.Closed)
                {
                    innerPolyline.Closed = true;
                }

                ObjectIdCollection objectIdCollection4 = new ObjectIdCollection();
                objectIdCollection4.Add(innerPolyline.ObjectId);
                hatch.AppendLoop(HatchLoopTypes.Default, objectIdCollection4);
            }
        }

        private void GeneratePlotSettings(Database database, Transaction transaction, Layout layout, Transaction fcLayoutTransaction, Database fcLayoutDatabase)
        {
            _fc1Logger.Information(FC1LoggerForWhat.ZONE, $"ZoneService/GeneratePlotSettings layout={layout.ObjectId}");
            var plotSettingDict = (DBDictionary)transaction.GetObject(database.PlotSettingsDictionaryId, OpenMode.ForRead);
            if (layout.PlotSettingsName != "" && !plotSettingDict.Contains(layout.PlotSettingsName))
            {
                plotSettingDict.UpgradeOpen();
                using (PlotSettings plotSettings = new PlotSettings(layout.ModelType))
                {
                    plotSettings.PlotSettingsName = layout.PlotSettingsName;
                    plotSettings.AddToPlotSettingsDictionary(database);
                    transaction.AddNewlyCreatedDBObject(plotSettings, true);
                    var fcLayoutPlotSetting = (PlotSettings)((DBDictionary)fcLayoutTransaction.GetObject(fcLayoutDatabase.PlotSettingsDictionaryId, OpenMode.ForRead)).GetAt(layout.PlotSettingsName).GetObject(OpenMode.ForRead);
                    plotSettings.CopyFrom(fcLayoutPlotSetting);
                }
            }
        }

        /// <summary>
        /// Builds the work hatch on a layer named "ZENVERO-WorkH-Zone-&lt;cleaned
        /// name&gt;-&lt;id&gt;". It is a non-associative solid fill with the colour from the zone
        /// colour service and the standard work-hatch opacity. The zone polyline is its boundary
        /// and each valid island adds a hole. WorkHatchLayerId and WorkHatchId are set here, and
        /// AddZone, ZoneHatchOnOff and CheckHasHatchOn read them.
        /// </summary>
        private void GenerateWorkHatch(Zone zone, Database database, Transaction transaction,
            BlockTableRecord modelBtr, Polyline polyline, List<Entity> islands)
        {
            _fc1Logger.Information(FC1LoggerForWhat.ZONE, $"ZoneService/GenerateWorkHatch zone={zone.Id}");
            ObjectId hatchLayerId1 = LayerUtils.CreateLayer(database, transaction,
                $"ZENVERO-WorkH-Zone-{zone.Name.CleanFileNameAndAccents()}-{zone.Id}", false, true);
            zone.WorkHatchLayerId = hatchLayerId1.Handle.Value;
            Hatch hatch = new Hatch();
            hatch.Normal = polyline.Normal;
            hatch.SetHatchPattern(HatchPatternType.PreDefined, "SOLID");
            hatch.LayerId = hatchLayerId1;
            hatch.Color = _zoneColorService.GetZoneColor(zone);
            hatch.Transparency = new Transparency(ColorUtils.GetTransparencyRateFromOpacityString(Constants.WorkHatchTransparency));
            modelBtr.AppendEntity(hatch);
            transaction.AddNewlyCreatedDBObject(hatch, true);
            // The handle is read after AddNewlyCreatedDBObject, once the hatch is in the database.
            zone.WorkHatchId = hatch.Handle.Value;
            hatch.Associative = false;
            ObjectIdCollection objectIdCollection2 = new ObjectIdCollection();
            objectIdCollection2.Add(polyline.ObjectId);
            hatch.AppendLoop(HatchLoopTypes.Default, objectIdCollection2);

            foreach (Entity island in islands)
            {
                if (!(island is Polyline innerPolyline) || innerPolyline.NumberOfVertices < 3)
                {
                    continue;
                }

                if (!innerPolyline.Closed)
                {
                    // Islands come opened for read, so each is opened for write and closed in
                    // the drawing itself.
                    if (!innerPolyline.IsWriteEnabled)
                        innerPolyline.UpgradeOpen();
                    innerPolyline.Closed = true;
                }

                ObjectIdCollection objectIdCollection = new ObjectIdCollection();
                objectIdCollection.Add(innerPolyline.ObjectId);
                hatch.AppendLoop(HatchLoopTypes.Default, objectIdCollection);
            }
        }

        /// <summary>
        /// Sets the work hatch to a new RGB colour and applies the standard work-hatch transparency
        /// again. The colour string is parsed into an array whose first three items are red, green
        /// and blue. If the hatch handle does not resolve, nothing changes.
        /// </summary>
        public void UpdateColor(Zone zone, string color, Database database, Transaction transaction)
        {
            _fc1Logger.Information(FC1LoggerForWhat.ZONE, $"ZoneService/UpdateColor zone={zone.Id}");
            var rgb = ColorUtils.GetRgbColorFromString(color);
            var transparencyRate = ColorUtils.GetTransparencyRateFromOpacityString(Constants.WorkHatchTransparency);

            var hatch = transaction.GetObject(DrawingUtils.GetObjectId(database, zone.WorkHatchId), OpenMode.ForWrite) as Hatch;
            if (hatch != null)
            {
                hatch.Color = Color.FromRgb(rgb[0], rgb[1], rgb[2]);
                hatch.Transparency = new Transparency(transparencyRate);
            }
        }

        /// <summary>
        /// Renames the zone, its label unless ignoreMtext is set, and both hatch layers. The layers
        /// keep the "-&lt;id&gt;" suffix that the generators use. Both layers are unfrozen before
        /// they are renamed. A layer is frozen again only if FreezeUnFreeze reported that it had
        /// been frozen.
        /// </summary>
        public void RenameZone(Database database, Transaction transaction, Zone zone, string newName, bool ignoreMtext = false)
        {
            _fc1Logger.Information(FC1LoggerForWhat.ZONE, $"ZoneService/RenameZone zone={zone.Id} ->  {newName}");
            var workHatchLayer = transaction.GetObject(DrawingUtils.GetObjectId(database, zone.WorkHatchLayerId),
                                OpenMode.ForWrite) as LayerTableRecord;
            var workHatchLayerFreezed = LayerUtils.FreezeUnFreeze(workHatchLayer, false);

            var outlineHatchLayer = transaction.GetObject(DrawingUtils.GetObjectId(database, zone.OutlineHatchLayerId),
                                OpenMode.ForWrite) as LayerTableRecord;
            var outlineHatchLayerFreezed = LayerUtils.FreezeUnFreeze(outlineHatchLayer, false);

            if (!ignoreMtext)
            {
                var text = transaction.GetObject(DrawingUtils.GetObjectId(database, zone.TextId), OpenMode.ForWrite) as MText;
                text.Contents = newName;
            }

            var newLayerName = $"ZENVERO-WorkH-Zone-{newName.CleanFileNameAndAccents()}-{zone.Id}";
            workHatchLayer.Name = newLayerName;
            if (workHatchLayerFreezed)
            {
                LayerUtils.FreezeUnFreeze(workHatchLayer, true);
            }

            newLayerName = $"ZENVERO-OutH-Zone-{newName.CleanFileNameAndAccents()}-{zone.Id}";
            outlineHatchLayer.Name = newLayerName;
            if (outlineHatchLayerFreezed)
            {
                LayerUtils.FreezeUnFreeze(outlineHatchLayer, true);
            }

            // The model name is updated last, after every drawing change has gone through.
            zone.Name = newName;
        }

        /// <summary>
        /// Removes what AddZone produced around the zone: both layers are unfrozen, then the work
        /// hatch (unless ignoreWorkHatch is set), the outline hatch and the outline polyline are
        /// erased, and finally both layers are deleted. The zone's own polyline and its label are
        /// left in the drawing. Handles that do not resolve are skipped one by one.
        /// </summary>
        public void DeleteZone(Database database, Transaction transaction, Zone zone, bool ignoreWorkHatch = false)
        {
            _fc1Logger.Information(FC1LoggerForWhat.ZONE, $"ZoneService/DeleteZone zone={zone.Id}");
            var workHatchLayer =
                transaction.GetObject(DrawingUtils.GetObjectId(database, zone.WorkHatchLayerId),
                    OpenMode.ForWrite) as LayerTableRecord;

            LayerUtils.FreezeUnFreeze(workHatchLayer, false);

            var outlineHatchLayer =
                transaction.GetObject(DrawingUtils.GetObjectId(database, zone.OutlineHatchLayerId),
                    OpenMode.ForWrite) as LayerTableRecord;

            LayerUtils.FreezeUnFreeze(outlineHatchLayer, false);
            if (!ignoreWorkHatch)
            {
                var workHatch = transaction.GetObject(DrawingUtils.GetObjectId(database, zone.WorkHatchId), OpenMode.ForWrite);

                if (workHatch != null)
                {
                    workHatch.Erase(true);
                }
            }

            var hatch = transaction.GetObject(DrawingUtils.GetObjectId(database, zone.OutlineHatchId), OpenMode.ForWrite);
            if (hatch != null)
            {
                hatch.Erase(true);
            }

            var polyline = transaction.GetObject(DrawingUtils.GetObjectId(database, zone.OutlinePolylineId), OpenMode.ForWrite);
            if (polyline != null)
            {
                polyline.Erase(true);
            }

            // The layers are deleted only after the entities on them have been erased.
            if (workHatchLayer != null)
            {
                LayerUtils.DeleteLayer(workHatchLayer);
            }

            if (outlineHatchLayer != null)
            {
                LayerUtils.DeleteLayer(outlineHatchLayer);
            }
        }

        /// <summary>
        /// Removes the zone's generated entities through DeleteZone, including the work hatch. The
        /// original polyline and label are then moved to a "DELETED" layer in ACI colour 1 (red),
        /// so they stay visible in the drawing as an invalid zone. The eventHandler argument is not
        /// used here.
        /// </summary>
        public void InvalidateZone(Database database, Transaction transaction, Zone zone, EventHandler eventHandler)
        {
            _fc1Logger.Information(FC1LoggerForWhat.ZONE, $"ZoneService/InvalidateZone zone={zone.Id}");
            DeleteZone(database, transaction, zone);

            string deletedLayerName = "DELETED";

            var deletedLayerId = LayerUtils.CreateLayer(database, transaction, deletedLayerName, false, false, Color.FromColorIndex(ColorMethod.ByAci, 1));


            // The polyline and label are resolved again after DeleteZone, which does not erase
            // them. A null result skips only that entity.
            var polyline =
                transaction.GetObject(DrawingUtils.GetObjectId(database, zone.PolylineId), OpenMode.ForWrite) as Polyline;

            if (polyline != null)
            {
                polyline.Layer = deletedLayerName;
            }

            var text =
                transaction.GetObject(DrawingUtils.GetObjectId(database, zone.TextId), OpenMode.ForWrite) as MText;

            if (text != null)
            {
                text.Layer = deletedLayerName;
            }
        }
    }
}
