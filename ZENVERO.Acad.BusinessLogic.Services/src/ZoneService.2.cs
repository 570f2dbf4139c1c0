/*
 * Builds and maintains the drawing objects behind each zone of a zoning in AutoCAD, and records
 * their handles on the Zone model so later calls can find them again through
 * DrawingUtils.GetObjectId. AddZone takes a polyline, an MText and island entities and produces
 * two layers, a work hatch and an outline polyline with its outline hatch. The other methods
 * resolve those stored handles to change color, visibility or names, to export coordinates
 * relative to the sector hatch, to build a paper-space layout from the FC-Layout.dwg resource, or
 * to erase everything again. Most methods run inside a caller's transaction; the on/off methods
 * open the drawing and commit their own transaction.
 */
using System;
using System.Collections.Generic;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using ZENVERO.Models.Dtos.Metadata;
using BELNOVIK.Switch.Utils.Extensions;
using ZENVERO.Acad.Utils;
using ZENVERO.Acad.BusinessLogic.Services.Interfaces;
using ZENVERO.BusinessLogic.Services.Interfaces;
using ZENVERO.BusinessLogic.Utils.Helpers;
using ZENVERO.Models.Models;
using System.Linq;
using System.Windows;
using ZENVERO.BusinessLogic.Services;

namespace ZENVERO.Acad.BusinessLogic.Services;
/// <summary>
/// Every generated layer name embeds zone.Id, so the Id must be final before layers are created and
/// must stay stable across renames.
/// </summary>
public class ZoneService : IZoneService
{
    /// <summary>
    /// Collaborators injected through the constructor; none of them is replaced after construction.
    /// </summary>
    private readonly IZoneColorService _zoneColorService;
    private readonly IDrawingDisplayService _drawingDisplayService;
    private readonly IEventService _eventService;
    private readonly ILayoutService _layoutService;
    private readonly IFC1Logger _fc1Logger;
    private readonly IDrawingService _drawingService;

    public ZoneService(
        IZoneColorService zoneColorService,
        IDrawingDisplayService drawingDisplayService,
        IEventService eventService,
        ILayoutService layoutService,
        IFC1Logger fC1Logger,
        IDrawingService drawingService
        )
    {
        _zoneColorService = zoneColorService;
        _drawingDisplayService = drawingDisplayService;
        _eventService = eventService;
        _layoutService = layoutService;
        _fc1Logger = fC1Logger;
        _drawingService = drawingService;
    }

    /// <summary>
    /// Add zone in database by using polyline (body), text (name) and islands.
    /// Generate layer, hatch and outline in dwg.
    /// </summary>
    /// <param name="zoning"></param>
    /// <param name="database"></param>
    /// <param name="transaction"></param>
    /// <param name="text"></param>
    /// <param name="polyline"></param>
    /// <param name="islands"></param>
    public void AddZone(Zoning zoning, Database database, Transaction transaction, MText text, Polyline polyline, List<Entity> islands, EventHandler eventHandler)
    {
        // Logs the zoning id before any drawing change, so a failure can be traced to its zoning.
        _fc1Logger.Information(FC1LoggerForWhat.Default, $"ZoneService/AddZone zoning={zoning.Id}");
        // Model space is opened for write because the generated hatches and the outline polyline
        // are appended to it.
        BlockTableRecord modelBtr = (BlockTableRecord)transaction.GetObject(SymbolUtilityServices.GetBlockModelSpaceId(database), OpenMode.ForWrite);

        // At least three vertices are needed to enclose an area; anything less is rejected before
        // the text or polyline is touched.
        if (polyline.NumberOfVertices < 3) { throw new ArgumentException("Invalid polyline input"); }

        // The text is raised to write only for this edit and lowered back at once. Line breaks of
        // every style become spaces, and the result is trimmed and passed through
        // RemoveMultiSpaces, so "A\r\nB " becomes "A B".
        text.UpgradeOpen();
        text.Contents = text.Contents.Replace("\r\n", " ").Replace("\r", " ").Replace("\n", " ").Trim().RemoveMultiSpaces();
        text.DowngradeOpen();

        // The polyline is closed in place so it can act as a hatch boundary loop.
        if (!polyline.Closed)
        {
            polyline.UpgradeOpen();
            polyline.Closed = true;
            polyline.DowngradeOpen();
        }
        // The handles of the text and polyline are stored as longs; every later lookup depends on
        // them.
        Zone zone = new Zone
        {
            Name = text.Contents,
            TextId = text.ObjectId.Handle.Value,
            PolylineId = polyline.ObjectId.Handle.Value,
            IslandsId = new List<long>(),
        };

        // A zone deleted earlier with the same text handle is revived: its Id and FolderId are
        // reused and it leaves DeletedZones. This must run before the hatches are built, because
        // the layer names include zone.Id.
        Zone deletedZone = zoning.DeletedZones.FirstOrDefault(z => z.TextId == zone.TextId);
        if (deletedZone is not null)
        {
            zone.Id = deletedZone.Id;
            zone.FolderId = deletedZone.FolderId;
            zoning.DeletedZones.Remove(deletedZone);
        }
        // Every island handle is recorded, including islands that the hatch builders later skip
        // because they are not polylines or have fewer than three vertices.
        foreach (Entity island in islands)
        {
            zone.IslandsId.Add(island.ObjectId.Handle.Value);
        }
        // The work hatch must be generated first: it sets zone.WorkHatchId, which is read right
        // after the outline hatch is built.
        GenerateWorkHatch(zone, database, transaction, modelBtr, polyline, islands);
        GenerateOutlineHatch(zone, database, transaction, modelBtr, polyline, text, islands);
        // The id resolved here comes from zone.WorkHatchId, so event handlers are attached to the
        // text and to the work hatch.
        ObjectId outlineHatchId = DrawingUtils.GetObjectId(database, zone.WorkHatchId);
        _eventService.AddObjectEvents(transaction, text.ObjectId, eventHandler);
        _eventService.AddObjectEvents(transaction, outlineHatchId, eventHandler);
        zoning.Zones.Add(zone);
        _fc1Logger.Information(FC1LoggerForWhat.Default, $"ZoneService/AddZone zone created={zone.Id}");
    }

    /// <summary>
    /// Generate complete layout.
    /// </summary>
    /// <param name="zone"></param>
    /// <param name="database"></param>
    /// <param name="transaction"></param>
    public void GenerateLayout(Zone zone, Database database, Transaction transaction)
    {
        // Only the zone's outline polyline is read from the user drawing; the layout content
        // itself comes from a side database loaded from the resource file.
        _fc1Logger.Information(FC1LoggerForWhat.Default, $"ZoneService/GenerateLayout zone={zone.Id}");
        Polyline outline = transaction.GetObject(DrawingUtils.GetObjectId(database, zone.OutlinePolylineId), OpenMode.ForWrite) as Polyline;
        // The side database is created without a default drawing and without a document, and is
        // only read; its transaction is aborted at the end so nothing is written back to the
        // resource.
        Database fcLayoutDatabase = new Database(false, true);
        fcLayoutDatabase.ReadDwgFile(FileUtils.GetResourceFilePath("FC-Layout.dwg"), FileOpenMode.OpenForReadAndAllShare, true, "");

        string targetLayoutName = "FC-Layout";

        Transaction fcLayoutTransaction = fcLayoutDatabase.TransactionManager.StartTransaction();

        DBDictionary layoutDict = fcLayoutTransaction.GetObject(fcLayoutDatabase.LayoutDictionaryId, OpenMode.ForRead) as DBDictionary;
        if (layoutDict != null)
        {
            // When the template has no layout with this name, nothing is created and the method
            // just cleans up the side database.
            if (layoutDict.Contains(targetLayoutName))
            {
                Layout layout = layoutDict.GetAt(targetLayoutName).GetObject(OpenMode.ForRead) as Layout;

                BlockTableRecord layoutBlockRecord = (BlockTableRecord)fcLayoutTransaction.GetObject(layout.BlockTableRecordId, OpenMode.ForRead);

                ObjectIdCollection layoutObjectIds = new ObjectIdCollection();
                // Collects every entity of the template layout's paper-space block so they can be
                // copied as one set.
                foreach (ObjectId layoutObjectId in layoutBlockRecord)
                {
                    layoutObjectIds.Add(layoutObjectId);
                }

                BlockTable blockTable = (BlockTable)transaction.GetObject(database.BlockTableId, OpenMode.ForWrite);
                using (BlockTableRecord blockTableRecord = new BlockTableRecord())
                {
                    // The new paper-space block name is derived from the template's dictionary
                    // count; for example, with 3 entries the block is named "*Paper_Space2".
                    int numberOfLayout = layoutDict.Count - 1;
                    blockTableRecord.Name = "*Paper_Space" + numberOfLayout;

                    blockTable.Add(blockTableRecord);
                    transaction.AddNewlyCreatedDBObject(blockTableRecord, true);

                    // Entities are cloned across databases into the new block record; named
                    // records already in the target drawing are kept, not overwritten.
                    fcLayoutDatabase.WblockCloneObjects(layoutObjectIds, blockTableRecord.ObjectId, new IdMapping(),
                        DuplicateRecordCloning.Ignore, false);

                    // The layout must be in the layout dictionary and in the transaction before
                    // CopyFrom and before its handle is read, since the ObjectId exists only after
                    // that.
                    using (Layout newLayout = new Layout())
                    {
                        newLayout.LayoutName = "ZENVERO-Zone-" + zone.Id.ToString();
                        newLayout.AddToLayoutDictionary(database, blockTableRecord.ObjectId);
                        transaction.AddNewlyCreatedDBObject(newLayout, true);
                        newLayout.CopyFrom(layout);
                        zone.LayoutId = newLayout.ObjectId.Handle.Value;

                        BlockTableRecord newLayoutBlockRecord = (BlockTableRecord)transaction.GetObject(newLayout.BlockTableRecordId, OpenMode.ForWrite);

                        _layoutService.AddWatermark(database, transaction, newLayoutBlockRecord);
                        // Plot settings and the viewport are set after the watermark; the viewport
                        // step needs the outline polyline read at the start.
                        GeneratePlotSettings(database, transaction, newLayout, fcLayoutTransaction, fcLayoutDatabase);
                        GenerateLayoutViewport(zone, transaction, outline, newLayout);
                    }
                }
            }
        }
        fcLayoutTransaction.Abort();
        fcLayoutTransaction.Dispose();
        fcLayoutDatabase.Dispose();
    }

    /// <summary>
    /// Generate layout viewport for a zone layout.
    /// </summary>
    /// <param name="zone"></param>
    /// <param name="transaction"></param>
    /// <param name="polyline"></param>
    /// <param name="layout"></param>
    private void GenerateLayoutViewport(Zone zone, Transaction transaction, Polyline polyline, Layout layout)
    {
        // Adjusts every viewport in the new layout whose width-to-height ratio matches one of the
        // listed ratios.
        _fc1Logger.Information(FC1LoggerForWhat.Default, $"ZoneService/GenerateLayoutViewport zone={zone.Id}");
        BlockTableRecord blockTableRecord = (BlockTableRecord)transaction.GetObject(layout.BlockTableRecordId, OpenMode.ForWrite);
        var layoutViewportIds = blockTableRecord;

        // Iterating the block record yields every entity id; the cast filters out anything that is
        // not a viewport.
        foreach (ObjectId viewportId in layoutViewportIds)
        {
            Viewport viewport = transaction.GetObject(viewportId, OpenMode.ForWrite) as Viewport;
            if (viewport != null)
            {
                // test ratio zenvero
                if (Math.Abs(Math.Abs(viewport.Width / viewport.Height) - 0.58) < 0.1 ||
                    Math.Abs(Math.Abs(viewport.Width / viewport.Height) - 2.32) < 0.1 ||
                    Math.Abs(Math.Abs(viewport.Width / viewport.Height) - 1.16) < 0.1)
                {
                    // Vertices 0 to 3 of the outline polyline are read, so it must have at least
                    // four vertices or GetPoint3dAt throws.
                    LineSegment3d diagonalXline = new(polyline.GetPoint3dAt(0), polyline.GetPoint3dAt(2));
                    LineSegment3d widthLine = new(polyline.GetPoint3dAt(0), polyline.GetPoint3dAt(1));
                    LineSegment3d lengthLine = new(polyline.GetPoint3dAt(0), polyline.GetPoint3dAt(3));

                    // The twist angle is the negative of the angle of the edge from vertex 0 to
                    // vertex 3, measured on the polyline's plane, so that edge is shown level in
                    // the viewport.
                    var vector = lengthLine.EndPoint - lengthLine.StartPoint;
                    double angle = -vector.AngleOnPlane(new Plane(lengthLine.StartPoint, polyline.Normal));

                    viewport.ViewCenter = Point2d.Origin;
                    viewport.ViewDirection = polyline.Normal;
                    // The view is centered on the midpoint of the diagonal from vertex 0 to vertex
                    // 2, and its height equals the edge from vertex 0 to vertex 1.
                    viewport.ViewTarget = diagonalXline.MidPoint;
                    viewport.TwistAngle = angle;
                    viewport.ViewHeight = widthLine.Length;

                    // When several viewports match, each is adjusted and the handle of the last
                    // one is kept.
                    zone.ViewportLayoutId = viewportId.Handle.Value;
                }
            }
        }
    }

    /// <summary>
    /// On off the hatch corresponding to the zone
    /// </summary>
    /// <param name="zone"></param>
    /// <param name="folder"></param>
    public void ZoneHatchOnOff(Zone zone, Folder folder, bool Off)
    {
        // Hides or shows one zone by changing the work hatch's transparency rather than its layer.
        _fc1Logger.Information(FC1LoggerForWhat.Default, $"ZoneService/ZoneHatchOnOff zone={zone.Id} off={Off}");
        string folderPath = folder.Zoning.DrawingFile.FullName;
        // Returns silently when the drawing service yields no document.
        Document doc = _drawingService.OpenDwg(folderPath, readOnly: false);

        if (doc is null)
        {
            return;
        }
        // The document is locked while its database is modified, then the screen is refreshed
        // after commit.
        using (doc.LockDocument())
        {
            Database db = doc.Database;
            using (Transaction transaction = db.TransactionManager.StartTransaction())
            {
                Hatch zoneHatch = transaction.GetObject(DrawingUtils.GetObjectId(db, zone.WorkHatchId), OpenMode.ForWrite) as Hatch;
                // Off sets alpha 0, which AutoCAD treats as fully transparent; on restores the
                // same level used when the work hatch is created.
                byte transparencyValue = 0;
                if (!Off) transparencyValue = ColorUtils.GetTransparencyRateFromOpacityString("70");
                zoneHatch.Transparency = new Transparency(transparencyValue);
                transaction.Commit();
            }
            doc.Editor.UpdateScreen();
        }
    }

    /// <summary>
    /// Unlike the single-zone overload, this one switches the work hatch layers on or off and acts
    /// on the given zones, not on every zone of the folder.
    /// </summary>
    public void ZoneHatchOnOff(List<Zone> zones, Folder folder, bool off)
    {
        _fc1Logger.Information(FC1LoggerForWhat.Default, $"ZoneService/ZoneHatchOnOff multiple off={off}");
        // Nothing happens when the folder, its zoning or the drawing file is missing, or when the
        // zoning has no zones.
        if (folder is null || folder.Zoning is null || !folder.Zoning.DrawingFile.Exists || !folder.Zoning.Zones.Any())
        {
            return;
        }
        string folderPath = folder.Zoning.DrawingFile.FullName;
        Document doc = _drawingService.OpenDwg(folderPath, readOnly: false);

        if (doc is null)
        {
            return;
        }
        using (doc.LockDocument())
        {
            Database db = doc.Database;
            using (Transaction transaction = db.TransactionManager.StartTransaction())
            {

                foreach (Zone zone in zones)
                {

                    // A handle that resolves to no layer is skipped instead of failing the whole
                    // batch.
                    LayerTableRecord zoneHatch = transaction.GetObject(DrawingUtils.GetObjectId(db, zone.WorkHatchLayerId), OpenMode.ForWrite) as LayerTableRecord;

                    if (zoneHatch is not null)
                    {
                        LayerUtils.SetOnOff(zoneHatch, off);
                    }
                }
                transaction.Commit();
            }
            doc.Editor.UpdateScreen();
        }
    }

    /// <summary>
    /// Returns true only when no resolved work hatch layer is off; zones whose layer cannot be
    /// found are ignored, so a zoning where no layer resolves also gives true.
    /// </summary>
    public bool CheckHasHatchOn(Folder folder)
    {
        _fc1Logger.Information(FC1LoggerForWhat.Default, $"ZoneService/CheckHasHatchOn multiple folder={folder?.Id}");
        if (folder is null || folder.Zoning is null || !folder.Zoning.DrawingFile.Exists || !folder.Zoning.Zones.Any())
        {
            return false;
        }
        // The document comes from DrawingUtils.IsOpen instead of the drawing service, and a null
        // result gives false.
        Document doc = DrawingUtils.IsOpen(folder.Zoning.DrawingFile.FullName);

        if (doc is null) return false;
        bool allHatchOn = true;
        using (doc.LockDocument())
        {
            Database db = doc.Database;
            using (Transaction transaction = db.TransactionManager.StartTransaction())
            {
                foreach (Zone zone in folder.Zoning.Zones)
                {
                    LayerTableRecord zoneHatch = transaction.GetObject(DrawingUtils.GetObjectId(db, zone.WorkHatchLayerId), OpenMode.ForWrite) as LayerTableRecord;
                    if (zoneHatch is not null)
                    {
                        if (zoneHatch.IsOff)
                            allHatchOn = false;
                    }
                }
                transaction.Commit();
            }
        }
        return allHatchOn;
    }

    public string GetColor(Database database, Transaction transaction, Zone zone)
    {
        _fc1Logger.Information(FC1LoggerForWhat.Default, $"ZoneService/GetColor zone={zone.Id}");
        // Returns the work hatch color as "#AARRGGBB", with alpha from its transparency: alpha
        // 0x4D and RGB 229,235,240 give "#4DE5EBF0". A missing hatch yields null.
        Hatch zoneHatch = transaction.GetObject(DrawingUtils.GetObjectId(database, zone.WorkHatchId), OpenMode.ForWrite) as Hatch;
        if (zoneHatch is null)
        {
            return null;
        }

        return $"#{zoneHatch.Transparency.Alpha:X2}{zoneHatch.Color.ColorValue.R:X2}{zoneHatch.Color.ColorValue.G:X2}{zoneHatch.Color.ColorValue.B:X2}";

    }

    /// <summary>
    /// Returns the zone polyline's points relative to the extents of the sector hatch, or null when
    /// the sector hatch cannot be found.
    /// </summary>
    public List<PointDto> GetCoordinate(Database database, Transaction transaction, Zoning zoning, Zone zone)
    {
        _fc1Logger.Information(FC1LoggerForWhat.Default, $"ZoneService/GetCoordinate zone={zone.Id}");
        Hatch hatch = transaction.GetObject(DrawingUtils.GetObjectId(database, zoning.Sector.HatchId), OpenMode.ForWrite) as Hatch;
        if (hatch is null)
        {
            return null;
        }

        Extents3d sectorExtents = hatch.GeometricExtents;

        // The UCS matrix of the database is handed to GetPolylinePoints, and each point is then
        // rescaled against the sector extents.
        var polylinePoints = GeometryUtils.GetPolylinePoints(transaction, DrawingUtils.GetObjectId(database, zone.PolylineId), DrawingUtils.GetUcsMatrix(database));
        var polylinePointsDto = polylinePoints.Select(point =>
        {
            var relativePoint = GeometryUtils.PointRelativeTo(point, sectorExtents);
            return new PointDto
            {
                X = relativePoint.X,
                Y = relativePoint.Y
            };
        }).ToList();

        return polylinePointsDto;
    }
    /// <summary>
    /// Same transformation as GetCoordinate, applied to each island; the result has one point list
    /// per stored island handle, in stored order.
    /// </summary>
    public List<List<PointDto>> GetislandsCoordinate(Database database, Transaction transaction, Zoning zoning, Zone zone)
    {
        _fc1Logger.Information(FC1LoggerForWhat.Default, $"ZoneService/GetislandsCoordinate zone={zone.Id}");
        // Null is returned both for a zone without islands and for a missing sector hatch.
        if (zone.IslandsId == null || zone.IslandsId.Count < 1)
        {
            return null;
        }
        Hatch hatch = transaction.GetObject(DrawingUtils.GetObjectId(database, zoning.Sector.HatchId), OpenMode.ForWrite) as Hatch;
        if (hatch is null)
        {
            return null;
        }
        Extents3d sectorExtents = hatch.GeometricExtents;

        List<List<PointDto>> islandsPolylinePointsDto = new();

        foreach (var islandId in zone.IslandsId)
        {
            var polylinePoints = GeometryUtils.GetPolylinePoints(transaction, DrawingUtils.GetObjectId(database, islandId), DrawingUtils.GetUcsMatrix(database));
            var polylinePointsDto = polylinePoints.Select(point =>
            {
                var relativePoint = GeometryUtils.PointRelativeTo(point, sectorExtents);
                return new PointDto
                {
                    X = relativePoint.X,
                    Y = relativePoint.Y
                };
            }).ToList();
            islandsPolylinePointsDto.Add(polylinePointsDto);
        }
        return islandsPolylinePointsDto;
    }


    /// <summary>
    /// Describes the zone text's box, center and font size relative to the sector hatch extents;
    /// returns null when the sector hatch is missing.
    /// </summary>
    public TextCoordinatesDto GetTextCoordinate(Database database, Transaction transaction, Zoning zoning, Zone zone)
    {
        _fc1Logger.Information(FC1LoggerForWhat.Default, $"ZoneService/GetislandsCoordinate GetTextCoordinate={zone.Id}");
        Hatch hatch = transaction.GetObject(DrawingUtils.GetObjectId(database, zoning.Sector.HatchId), OpenMode.ForRead) as Hatch;
        if (hatch is null)
        {
            return null;
        }
        Extents3d sectorExtents = hatch.GeometricExtents;
        MText mtext = transaction.GetObject(DrawingUtils.GetObjectId(database, zone.TextId), OpenMode.ForWrite) as MText;
        // TransformBy applies the UCS matrix to the text entity itself, opened for write, before
        // its extents are read.
        mtext.TransformBy(DrawingUtils.GetUcsMatrix(database));
        Extents3d textExtents = mtext.GeometricExtents;

        double mtextHeight = GeometryUtils.DistanceYRelativeTo(mtext.TextHeight, sectorExtents);

        Point minPoint = GeometryUtils.PointRelativeTo(new Point(textExtents.MinPoint.X, textExtents.MinPoint.Y), sectorExtents);
        Point maxPoint = GeometryUtils.PointRelativeTo(new Point(textExtents.MaxPoint.X, textExtents.MaxPoint.Y), sectorExtents);
        // The midpoint is the min corner plus half the diagonal vector; min (0,0) and max (10,4)
        // give (5,2).
        var midPoint = textExtents.MinPoint + (textExtents.MinPoint.GetVectorTo(textExtents.MaxPoint) / 2);
        Point midPointRelative = GeometryUtils.PointRelativeTo(new Point(midPoint.X, midPoint.Y), sectorExtents);
        // Width and height go through the X and Y distance helpers, while the corners go through
        // the point helper.
        double width = GeometryUtils.DistanceXRelativeTo(textExtents.MaxPoint.X - textExtents.MinPoint.X, sectorExtents);
        double height = GeometryUtils.DistanceYRelativeTo(textExtents.MaxPoint.Y - textExtents.MinPoint.Y, sectorExtents);

        TextCoordinatesDto textCoordinatesDto = new TextCoordinatesDto
        {
            XMin = minPoint.X,
            YMin = minPoint.Y,
            XMax = maxPoint.X,
            YMax = maxPoint.Y,
            XMid = midPointRelative.X,
            YMid = midPointRelative.Y,
            Width = width,
            Height = height,
            FontSize = mtextHeight
        };
        return textCoordinatesDto;

    }

    public void ZoomOnZone(Zone zone, Folder folder)
    {
        _fc1Logger.Information(FC1LoggerForWhat.Default, $"ZoneService/ZoomOnZone zone={zone.Id}");
        // Opens the zoning drawing and zooms to the zone's main polyline; a drawing that cannot be
        // opened ends the call.
        long polylineId = zone.PolylineId;
        string folderPath = folder.Zoning.DrawingFile.FullName;
        Document doc = _drawingService.OpenDwg(folderPath, readOnly: false);
        if (doc is null) return;

        ObjectId polyLineObjId = DrawingUtils.GetObjectId(doc.Database, polylineId);
        _drawingDisplayService.ZoomOnObject(doc, polyLineObjId);
    }

    /// <summary>
    /// Generate the outline hatch of a zone (from the polyline contour and islands)
    /// </summary>
    /// <param name="zone"></param>
    /// <param name="database"></param>
    /// <param name="transaction"></param>
    /// <param name="modelBtr"></param>
    /// <param name="polyline"></param>
    /// <param name="text"></param>
    /// <param name="islands"></param>
    private void GenerateOutlineHatch(Zone zone, Database database, Transaction transaction, BlockTableRecord modelBtr, Polyline polyline, MText text, List<Entity> islands)
    {
        _fc1Logger.Information(FC1LoggerForWhat.Default, $"ZoneService/GenerateOutlineHatch Zone={zone.Id}");
        // The layer name combines a cleaned copy of the zone name and zone.Id, so each zone gets
        // its own outline layer.
        string outlineLayerName = $"ZENVERO-OutH-Zone-{zone.Name.CleanFileNameAndAccents()}-{zone.Id}";
        ObjectId outlineLayerId = LayerUtils.CreateLayer(database, transaction, outlineLayerName, true, true);
        zone.OutlineHatchLayerId = outlineLayerId.Handle.Value;

        ObjectIdCollection ids = new ObjectIdCollection();
        ids.Add(polyline.ObjectId);
        // The outline polyline is built from the text and the zone polyline with the factor 1.1,
        // then placed on the outline layer.
        Polyline newPolylin = GeometryUtils.CreatePngPolyline(transaction, text.ObjectId, ids, false, zone, 1.1);

        newPolylin.Transparency = new Transparency(ColorUtils.GetTransparencyRateFromOpacityString("100"));

        newPolylin.LayerId = outlineLayerId;
        // Appending assigns the object id whose handle is stored; the polyline is then registered
        // with the transaction.
        ObjectId outlinePolylineId = modelBtr.AppendEntity(newPolylin);
        zone.OutlinePolylineId = outlinePolylineId.Handle.Value;
        transaction.AddNewlyCreatedDBObject(newPolylin, true);

        Hatch outlineHatch = new Hatch();
        outlineHatch.Normal = newPolylin.Normal;
        outlineHatch.SetHatchPattern(HatchPatternType.PreDefined, "SOLID");
        outlineHatch.LayerId = outlineLayerId;
        // The outline hatch is a solid fill with the fixed color 229,235,240 on the outline layer.
        outlineHatch.Color = new ColorConverter().ConvertFromString("229,235,240") as Color;
        outlineHatch.Transparency = new Transparency(ColorUtils.GetTransparencyRateFromOpacityString("10"));
        var outlineHatchId = modelBtr.AppendEntity(outlineHatch);
        zone.OutlineHatchId = outlineHatchId.Handle.Value;
        transaction.AddNewlyCreatedDBObject(outlineHatch, true);

        // Associativity is turned on after the hatch is in the database and before loops are
        // added, so the loops can be linked to their boundary polylines.
        outlineHatch.Associative = true;

        ObjectIdCollection perimeterHatchIdCollection = new ObjectIdCollection();
        perimeterHatchIdCollection.Add(outlinePolylineId);
        // The outline polyline is the external loop and the zone polyline is added inside it as a
        // second loop.
        outlineHatch.AppendLoop(HatchLoopTypes.External, perimeterHatchIdCollection);

        ObjectIdCollection mainBodyIdCollection = new ObjectIdCollection();
        mainBodyIdCollection.Add(polyline.ObjectId);
        outlineHatch.AppendLoop(HatchLoopTypes.Default, mainBodyIdCollection);

        foreach (Entity island in islands)
        {
            // Only polylines with at least three vertices become island loops; open ones are
            // closed in place first.
            if (island is not Polyline islandPolyline || islandPolyline.NumberOfVertices < 3)
                continue;
            if (!islandPolyline.Closed)
            {
                islandPolyline.Closed = true;

            }
            ObjectIdCollection islandIdCollection = new ObjectIdCollection();
            islandIdCollection.Add(islandPolyline.ObjectId);
            outlineHatch.AppendLoop(HatchLoopTypes.Default, islandIdCollection);
        }
    }

    /// <summary>
    /// Generate the plotSetting of the layout (via the new user dwg and the FC-Layout.dwg).
    /// </summary>
    /// <param name="database"></param>
    /// <param name="transaction"></param>
    /// <param name="layout"></param>
    /// <param name="fcLayoutTransaction"></param>
    /// <param name="fcLayoutDatabase"></param>
    private void GeneratePlotSettings(Database database, Transaction transaction, Layout layout, Transaction fcLayoutTransaction, Database fcLayoutDatabase)
    {
        // Copies a named plot setting from the template into the user drawing when the layout
        // refers to one the drawing lacks.
        _fc1Logger.Information(FC1LoggerForWhat.Default, $"ZoneService/GeneratePlotSettings layout={layout.ObjectId}");
        DBDictionary plotDictionary = (DBDictionary)transaction.GetObject(database.PlotSettingsDictionaryId, OpenMode.ForRead);

        // An empty name or a name already in the drawing's dictionary leaves existing plot
        // settings untouched.
        if (layout.PlotSettingsName != "" && !plotDictionary.Contains(layout.PlotSettingsName))
        {
            // The dictionary is upgraded to write only when a new entry is actually added.
            plotDictionary.UpgradeOpen();
            using (PlotSettings newPlotSetting = new PlotSettings(layout.ModelType))
            {
                newPlotSetting.PlotSettingsName = layout.PlotSettingsName;
                // The new setting must be in the dictionary and in the transaction before it
                // copies the template's same-named setting.
                newPlotSetting.AddToPlotSettingsDictionary(database);
                transaction.AddNewlyCreatedDBObject(newPlotSetting, true);
                PlotSettings fcLayoutPlotSetting = ((DBDictionary)fcLayoutTransaction.GetObject(fcLayoutDatabase.PlotSettingsDictionaryId, OpenMode.ForRead)).GetAt(layout.PlotSettingsName).GetObject(OpenMode.ForRead) as PlotSettings;
                newPlotSetting.CopyFrom(fcLayoutPlotSetting);
            }
        }
    }

    /// <summary>
    /// Generate the hatch of a zone (from the polyline contour and islands)
    /// </summary>
    /// <param name="database"></param>
    /// <param name="transaction"></param>
    /// <param name="modelBtr"></param>
    /// <param name="polyline"></param>
    /// <param name="islands"></param>
    private void GenerateWorkHatch(Zone zone, Database database, Transaction transaction, BlockTableRecord modelBtr, Polyline polyline, List<Entity> islands)
    {
        _fc1Logger.Information(FC1LoggerForWhat.Default, $"ZoneService/GenerateWorkHatch zone={zone.Id}");
        // The work hatch layer name follows the same pattern as the outline layer, with "WorkH"
        // instead of "OutH".
        string hatchLayerName = $"ZENVERO-WorkH-Zone-{zone.Name.CleanFileNameAndAccents()}-{zone.Id}";
        ObjectId hatchLayerId = LayerUtils.CreateLayer(database, transaction, hatchLayerName, freeze: false, lok: true);
        zone.WorkHatchLayerId = hatchLayerId.Handle.Value;

        Hatch zoneHatch = new Hatch();
        zoneHatch.Normal = polyline.Normal;
        zoneHatch.SetHatchPattern(HatchPatternType.PreDefined, "SOLID");
        zoneHatch.LayerId = hatchLayerId;
        // The fill color comes from the zone color service, and the transparency uses the opacity
        // string "70", as in UpdateColor and ZoneHatchOnOff.
        zoneHatch.Color = _zoneColorService.GetZoneColor(zone);
        zoneHatch.Transparency = new Transparency(ColorUtils.GetTransparencyRateFromOpacityString("70"));
        _ = modelBtr.AppendEntity(zoneHatch);
        transaction.AddNewlyCreatedDBObject(zoneHatch, true);
        // The handle is read after AppendEntity, since a hatch has no handle before it is in the
        // database.
        zone.WorkHatchId = zoneHatch.Handle.Value;

        // This hatch is not associative, so later edits to the boundary polylines do not reshape
        // it.
        zoneHatch.Associative = false;

        ObjectIdCollection mainBodyIdCollection = new ObjectIdCollection();
        mainBodyIdCollection.Add(polyline.ObjectId);
        zoneHatch.AppendLoop(HatchLoopTypes.Default, mainBodyIdCollection);

        // Island loops follow the same filter as in GenerateOutlineHatch: non-polylines and
        // polylines with fewer than three vertices are skipped.
        foreach (Entity island in islands)
        {
            if (island is not Polyline islandPolyline || islandPolyline.NumberOfVertices < 3)
                continue;
            if (!islandPolyline.Closed)
            {
                islandPolyline.Closed = true;

            }
            ObjectIdCollection islandIdCollection = new ObjectIdCollection();
            islandIdCollection.Add(islandPolyline.ObjectId);
            zoneHatch.AppendLoop(HatchLoopTypes.Default, islandIdCollection);
        }
    }

    /// <summary>
    /// Update the hatch color of a zone
    /// </summary>
    /// <param name="zone"></param>
    /// <param name="color"></param>
    /// <param name="database"></param>
    /// <param name="transaction"></param>
    public void UpdateColor(Zone zone, string color, Database database, Transaction transaction)
    {
        _fc1Logger.Information(FC1LoggerForWhat.Default, $"ZoneService/UpdateColor zone={zone.Id}");
        // The color string is turned into a byte array whose first three entries are red, green
        // and blue.
        var rgb = ColorUtils.GetRgbColorFromString(color);
        byte transparency = ColorUtils.GetTransparencyRateFromOpacityString("70");
        // A missing work hatch is ignored silently; otherwise the color is set and the
        // transparency is reset to the "70" level.
        Hatch zoneHatch = transaction.GetObject(DrawingUtils.GetObjectId(database, zone.WorkHatchId), OpenMode.ForWrite) as Hatch;
        if (zoneHatch is not null)
        {
            zoneHatch.Color = Color.FromRgb(rgb[0], rgb[1], rgb[2]);
            zoneHatch.Transparency = new Transparency(transparency);
        }
    }


    /// <summary>
    /// Rename a zone with a new name
    /// </summary>
    /// <param name="database"></param>
    /// <param name="transaction"></param>
    /// <param name="zone"></param>
    /// <param name="newName"></param>
    /// <param name="ignoreMtext"></param>
    public void RenameZone(Database database, Transaction transaction, Zone zone, string newName, bool ignoreMtext = false)
    {
        // Renames the zone's text and both of its layers; the id suffix stays, so zone 12 keeps
        // "-12" at the end of each layer name.
        _fc1Logger.Information(FC1LoggerForWhat.Default, $"ZoneService/RenameZone zone={zone.Id} ->  {newName}");
        LayerTableRecord workHatchLayer = transaction.GetObject(DrawingUtils.GetObjectId(database, zone.WorkHatchLayerId), OpenMode.ForWrite) as LayerTableRecord;
        // Both layers are unfrozen before renaming; the returned flag decides whether each is
        // frozen again afterwards.
        bool freezeWorkHatchLayer = LayerUtils.FreezeUnFreeze(workHatchLayer, false);

        LayerTableRecord outlineHatchLayer = transaction.GetObject(DrawingUtils.GetObjectId(database, zone.OutlineHatchLayerId), OpenMode.ForWrite) as LayerTableRecord;
        bool freezeOutlineHatchLayer = LayerUtils.FreezeUnFreeze(outlineHatchLayer, false);
        // With ignoreMtext the text entity is left as it is and only the layers and the model
        // change.
        if (!ignoreMtext)
        {
            MText text = transaction.GetObject(DrawingUtils.GetObjectId(database, zone.TextId), OpenMode.ForWrite) as MText;
            text.Contents = newName;
        }


        string hatchLayerName = $"ZENVERO-WorkH-Zone-{newName.CleanFileNameAndAccents()}-{zone.Id}";
        workHatchLayer.Name = hatchLayerName;
        if (freezeWorkHatchLayer)
            LayerUtils.FreezeUnFreeze(workHatchLayer, true);

        hatchLayerName = $"ZENVERO-OutH-Zone-{newName.CleanFileNameAndAccents()}-{zone.Id}";
        outlineHatchLayer.Name = hatchLayerName;
        if (freezeOutlineHatchLayer)
            LayerUtils.FreezeUnFreeze(outlineHatchLayer, true);

        // The model name is updated last, after both layers carry the new name.
        zone.Name = newName;
    }


    /// <summary>
    ///  Delete the hatches, the outline polyline and the layers of a zone (optionally keeping the work hatch)
    /// </summary>
    /// <param name="database"></param>
    /// <param name="transaction"></param>
    /// <param name="zone"></param>
    public void DeleteZone(Database database, Transaction transaction, Zone zone, bool ignoreWorkHatch = false)
    {
        // Unfreezes both layers, erases the outline hatch, the outline polyline and, unless
        // ignoreWorkHatch is set, the work hatch, then deletes both layers.
        _fc1Logger.Information(FC1LoggerForWhat.Default, $"ZoneService/DeleteZone zone={zone.Id}");
        LayerTableRecord workHatchLayer = transaction.GetObject(DrawingUtils.GetObjectId(database, zone.WorkHatchLayerId), OpenMode.ForWrite) as LayerTableRecord;
        // The layers are unfrozen before their entities are erased and before the layers
        // themselves are deleted.
        LayerUtils.FreezeUnFreeze(workHatchLayer, false);

        LayerTableRecord outlineHatchLayer = transaction.GetObject(DrawingUtils.GetObjectId(database, zone.OutlineHatchLayerId), OpenMode.ForWrite) as LayerTableRecord;
        LayerUtils.FreezeUnFreeze(outlineHatchLayer, false);

        if (!ignoreWorkHatch)
        {
            var obj = transaction.GetObject(DrawingUtils.GetObjectId(database, zone.WorkHatchId), OpenMode.ForWrite);
            if (obj is not null) obj.Erase(true);
        }


        // Each entity is erased only when its handle resolves to an object.
        var obj2 = transaction.GetObject(DrawingUtils.GetObjectId(database, zone.OutlineHatchId), OpenMode.ForWrite);
        if (obj2 is not null) obj2.Erase(true);

        var obj3 = transaction.GetObject(DrawingUtils.GetObjectId(database, zone.OutlinePolylineId), OpenMode.ForWrite);
        if (obj3 is not null) obj3.Erase(true);        

        // The work hatch layer is deleted whether or not ignoreWorkHatch kept the work hatch
        // itself.
        if (workHatchLayer is not null) LayerUtils.DeleteLayer(workHatchLayer);
        if (outlineHatchLayer is not null) LayerUtils.DeleteLayer(outlineHatchLayer);

    }

    /// <summary>
    /// Invalidate a zone: delete its hatches and move its polyline and text to the deleted layer
    /// </summary>
    /// <param name="database"></param>
    /// <param name="transaction"></param>
    /// <param name="zone"></param>
    public void InvalidateZone(Database database, Transaction transaction, Zone zone, EventHandler eventHandler)
    {
        // Removes the zone's generated objects, including the work hatch, and keeps its source
        // polyline and text on a "DELETED" layer.
        _fc1Logger.Information(FC1LoggerForWhat.Default, $"ZoneService/InvalidateZone zone={zone.Id}");
        DeleteZone(database, transaction, zone);
        string deletedLayer = "DELETED";
        // The "DELETED" layer is created with ACI color 1 before the zone's polyline and text are
        // moved onto it.
        LayerUtils.CreateLayer(database, transaction, deletedLayer, false, false, Color.FromColorIndex(ColorMethod.ByAci, 1));

        Polyline mainBody = transaction.GetObject(DrawingUtils.GetObjectId(database, zone.PolylineId), OpenMode.ForWrite) as Polyline;
        if (mainBody is not null) mainBody.Layer = deletedLayer;

        MText mainBodyName = transaction.GetObject(DrawingUtils.GetObjectId(database, zone.TextId), OpenMode.ForWrite) as MText;
        if (mainBodyName is not null) mainBodyName.Layer = deletedLayer;
    }
}
