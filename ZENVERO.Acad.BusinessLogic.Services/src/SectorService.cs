/*
 * Builds and maintains a sector for a zoning in an AutoCAD drawing: a closed outline around all
 * zone polylines plus a solid hatch, both on a dedicated non-plottable, locked layer, with
 * model-space draw order rearranged around them. AddSector removes any previous sector, then runs
 * GenerateSectorHatch and ChangeOrderEntities in that order, filling a new Sector with handles
 * before assigning it to the zoning. Two layout builders read a template drawing into a detached
 * Database and clone paper-space entities from it: GenerateLayout aims a template viewport at the
 * sector outline, and GenerateZoneListLayout draws a header frame and a grid of zone names with
 * attached PDF plans. Handles, not ObjectIds, are stored on Sector and resolved back through
 * DrawingUtils.GetObjectId. Other members switch or query the sector layer's on/off state and
 * apply the UCS matrix to the hatch.
 */
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using ZENVERO.Acad.BusinessLogic.Services.Interfaces;
using ZENVERO.Acad.Utils;
using ZENVERO.BusinessLogic.Services;
using ZENVERO.BusinessLogic.Services.Interfaces;
using ZENVERO.BusinessLogic.Utils.Helpers;
using ZENVERO.Models.Models;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using AcDb = Autodesk.AutoCAD.DatabaseServices;
using AcGe = Autodesk.AutoCAD.Geometry;

namespace ZENVERO.Acad.BusinessLogic.Services
{
    /// <summary>
    /// Keeps no drawing state between calls; each method works on the Database and Transaction it
    /// receives or opens itself, and writes its results back onto Zoning and Sector objects.
    /// </summary>
    public class SectorService : ISectorService
    {
        private readonly IExternalReferenceService _xrefservice;
        private readonly ILoginService _loginService;
        private readonly IPluginContextService _pluginContextService;
        private readonly IFolderService _folderService;
        private readonly IZoneColorService _zoneColorService;
        private readonly IMediaService _mediaService;
        private readonly ILayoutService _layoutService;
        private readonly IFC1Logger _fc1Logger;
        private readonly IDrawingService _drawingService;

        /// <summary>
        /// Name of the zone-list layout: it is looked up in the template drawing, deleted from the
        /// target drawing beforehand and recreated there under the same name.
        /// </summary>
        private const string layoutName = "FC-Layout-zones";
        private const double margeBas = 10;
        private const double margeGauche = 10;
        /// <summary>
        /// margeGauche and margeHaut fix the top-left origin from which the zone-list header and
        /// grid are placed downward.
        /// </summary>
        private const double margeHaut = 10;
        private const double margeDroite = 10;
        /// <summary>
        /// Height reserved at the top of the zone-list page for the folder's PDF plan; the zone
        /// grid starts this far plus margeSectorLine below the top margin.
        /// </summary>
        private const double imageSectorHeight = 200;
        private const double margeImageText = 10;

        /// <summary>
        /// Horizontal offset from a header label to its value, and from the label column to the
        /// folder name.
        /// </summary>
        private const double largEtiquette = 30;
        private const double hauteurText1 = 10;
        private const double hauteurText2 = 5;
        private const double widthQrCode = 50; //mm

        /// <summary>
        /// Cells per grid row; the loop counter nb is compared against it, and the vertical
        /// separators are drawn for i from 0 to nbInRow inclusive.
        /// </summary>
        private const double nbInRow = 11;
        /// <summary>
        /// Height of each zone's PDF image inside a grid cell.
        /// </summary>
        private const double imageHeight = 100; //mm
        private const double margeImageLine = 2;
        private const double margeSectorLine = 10;

        private const double hautText = 2.5;
        /// <summary>
        /// One grid cell is largCase wide and hautCase high; a column's left edge is nb * largCase
        /// and each new row moves down by hautCase.
        /// </summary>
        private const double largCase = 104;
        private const double hautCase = 108.5;
        /// <summary>
        /// Length of the horizontal row separators; 11 cells of 104 span 11 × 104 = 1144, matching
        /// this length.
        /// </summary>
        private const double longLine = 1144;

        /// <summary>
        /// Only stores the injected services; no drawing work happens here.
        /// </summary>
        public SectorService(IExternalReferenceService xrefservice, ILoginService loginService, IPluginContextService pluginContextService,
            IFolderService folderService, IZoneColorService zoneColorService, IMediaService mediaService, ILayoutService layoutService,
            IFC1Logger fC1Logger, IDrawingService drawingService)
        {
            _folderService = folderService;
            _zoneColorService = zoneColorService;
            _loginService = loginService;
            _pluginContextService = pluginContextService;
            _xrefservice = xrefservice;
            _mediaService = mediaService;
            _layoutService = layoutService;
            _fc1Logger = fC1Logger;
            _drawingService = drawingService;
        }

        /// <summary>
        /// Génére secteur en fonction des zones de la zonage 
        /// </summary>
        /// <param name="database"></param>
        /// <param name="transaction"></param>
        /// <param name="zoning"></param>
        public void AddSector(Database database, AcDb.Transaction transaction, Zoning zoning)
        {
            _fc1Logger.Information(FC1LoggerForWhat.SendToTaltetro, "SectorService/AddSector zoning=" + zoning.Id);

            // Model space is opened for write because removal erases entities and generation
            // appends them; the same record is passed to each helper.
            var currentSpace = (BlockTableRecord)transaction.GetObject(SymbolUtilityServices.GetBlockModelSpaceId(database), OpenMode.ForWrite);

            // An existing sector is removed first, so repeated calls replace the outline and hatch
            // instead of stacking new ones on top.
            if (zoning.Sector != null)
                RemoveSector(database, transaction, currentSpace, zoning);

            // With no zones, the old sector is still removed and zoning.Sector stays null, because
            // RemoveSector has already cleared it.
            if (zoning.Zones.Any())
            {
                var newSector = new Sector();
                //On génère la géométrie du secteur
                GenerateSectorHatch(database, transaction, currentSpace, zoning, newSector);

                //Réorganise les entités pour que les annotations apparaissent au-dessus des polylignes des zones et le plan de masse en dessous
                ChangeOrderEntities(database, transaction, currentSpace, zoning, newSector);

                // Assigned last, after GenerateSectorHatch has filled the handles that
                // ChangeOrderEntities reads; an exception in either step leaves zoning.Sector
                // null.
                zoning.Sector = newSector;
            }
        }

        /// <summary>
        /// Génére disposition d'impression pour le secteur
        /// </summary>
        /// <param name="sector"></param>
        /// <param name="database"></param>
        /// <param name="transaction"></param>
        public void GenerateLayout(Sector sector, Database database, AcDb.Transaction transaction)
        {
            _fc1Logger.Information(FC1LoggerForWhat.SendToTaltetro, "SectorService/GenerateLayout");

            //On récupère la géométrie du secteur
            var polyline = transaction.GetObject(DrawingUtils.GetObjectId(database, sector.PolylineId), OpenMode.ForRead) as Polyline;

            // A Database built without default objects and without a document, so the template
            // drawing is read in memory without being opened in the editor.
            Database fcLayoutDatabase = new Database(false, true);
            fcLayoutDatabase.ReadDwgFile(FileUtils.GetResourceFilePath("FC-Layout.dwg"), FileOpenMode.OpenForReadAndAllShare, true, "");

            // This side transaction only reads template objects and is aborted at the end, so
            // nothing is written to the template file.
            AcDb.Transaction fcLayoutTransaction = fcLayoutDatabase.TransactionManager.StartTransaction();

            DBDictionary layoutDict = (DBDictionary)fcLayoutTransaction.GetObject(fcLayoutDatabase.LayoutDictionaryId, OpenMode.ForRead);

            // If the template has no layout of this name, nothing is created and sector.LayoutId
            // and sector.ViewportId keep their previous values.
            if (layoutDict.Contains("FC-Layout"))
            {
                Layout fcLayout = (Layout)layoutDict.GetAt("FC-Layout").GetObject(OpenMode.ForRead);
                BlockTableRecord fcLayoutBtr = (BlockTableRecord)fcLayoutTransaction.GetObject(fcLayout.BlockTableRecordId, OpenMode.ForRead);
                // Every entity of the template layout's paper-space block is collected so all of
                // them can be cloned in one WblockCloneObjects call.
                var entitiesIds = new ObjectIdCollection();
                foreach(ObjectId entityId in fcLayoutBtr)
                    entitiesIds.Add(entityId);

                var blockTable = (BlockTable)transaction.GetObject(database.BlockTableId, OpenMode.ForWrite);

                //Créer un nouvel espace de dessin
                using (var blockTableRecord = new BlockTableRecord())
                {
                    // The record name comes from the template's layout count minus one; e.g. a
                    // template holding 3 layouts gives "*Paper_Space2".
                    blockTableRecord.Name = "*Paper_Space" + (layoutDict.Count - 1);
                    blockTable.Add(blockTableRecord);
                    transaction.AddNewlyCreatedDBObject(blockTableRecord, true);

                    // Clones across databases into the new record; DuplicateRecordCloning.Replace
                    // makes template versions of symbol-table records such as layers replace
                    // same-named ones already in the target drawing.
                    fcLayoutDatabase.WblockCloneObjects(entitiesIds, blockTableRecord.ObjectId, new IdMapping(), DuplicateRecordCloning.Replace, false);

                    using (var newLayout = new Layout())
                    {
                        newLayout.LayoutName = "ZENVERO-Sector";
                        // AddToLayoutDictionary links the layout to the paper-space record just
                        // created; CopyFrom then takes over the template layout's page settings,
                        // including the plot settings name read by GeneratePlotSettings.
                        newLayout.AddToLayoutDictionary(database, blockTableRecord.ObjectId);
                        transaction.AddNewlyCreatedDBObject(newLayout, true);
                        newLayout.CopyFrom(fcLayout);

                        // Stored as a handle value because handles persist with the drawing;
                        // GetObjectId turns it back into an ObjectId later.
                        sector.LayoutId = newLayout.ObjectId.Handle.Value;

                        var newBtr = (BlockTableRecord)transaction.GetObject(newLayout.BlockTableRecordId, OpenMode.ForWrite);

                        _layoutService.AddWatermark(database, transaction, newBtr);
                        //Copy from
                        GeneratePlotSettings(database, transaction, newLayout, fcLayoutTransaction, fcLayoutDatabase);

                        //Générer viewport
                        GenerateLayoutViewport(sector, transaction, polyline, newLayout);
                    }
                }
            }

            // Runs whether or not the template layout was found: the read-only transaction is
            // discarded and the side database released.
            fcLayoutTransaction.Abort();
            fcLayoutDatabase.Dispose();
        }

        private void GenerateLayoutViewport(Sector sector, AcDb.Transaction transaction, Polyline polyline, Layout layout)
        {
            _fc1Logger.Information(FC1LoggerForWhat.SendToTaltetro, $"SectorService/GenerateLayoutViewport layout={layout.ObjectId}");


            // Scans every entity of the new layout's paper space; the viewport to configure is
            // picked out by its width.
            var btr = (BlockTableRecord)transaction.GetObject(layout.BlockTableRecordId, OpenMode.ForWrite);
            foreach (ObjectId entityId in btr)
            {
                var vp = transaction.GetObject(entityId, OpenMode.ForWrite) as Viewport;

                // Only a viewport whose width is within 1 unit of 300 is set up, e.g. a width of
                // 299.6 matches and 301.2 does not; other viewports are left as cloned.
                if (vp is Viewport && Math.Abs(vp.Width - 300) < 1)
                {
                    // The outline needs at least four vertices: segment 0→2 gives the view target
                    // at its midpoint, edge 0→1 gives the view height, and edge 0→3 gives the
                    // twist angle.
                    var lineH = new LineSegment3d(polyline.GetPoint3dAt(0), polyline.GetPoint3dAt(2));
                    var lineW = new LineSegment3d(polyline.GetPoint3dAt(0), polyline.GetPoint3dAt(1));
                    var lineCalculAngle = new LineSegment3d(polyline.GetPoint3dAt(0), polyline.GetPoint3dAt(3));

                    var vect1 = lineCalculAngle.EndPoint - lineCalculAngle.StartPoint;
                    // AngleOnPlane measures edge 0→3 on a plane through vertex 0 with the
                    // outline's normal; the negated angle becomes the viewport's TwistAngle,
                    // turning the view opposite to that edge.
                    var twistAngle = -vect1.AngleOnPlane(new Plane(lineCalculAngle.StartPoint, polyline.Normal));


                    // With ViewCenter at the display origin the view is centred on ViewTarget, and
                    // ViewHeight set to the length of edge 0→1 fits that distance to the
                    // viewport's height.
                    vp.ViewCenter = Point2d.Origin;
                    vp.ViewDirection = polyline.Normal;
                    vp.ViewTarget = lineH.MidPoint;
                    vp.TwistAngle = twistAngle;
                    vp.ViewHeight = lineW.Length;


                    // If more than one viewport matches the width test, the handle of the last one
                    // scanned is kept.
                    sector.ViewportId = entityId.Handle.Value;
                }
            }
        }

        private void GeneratePlotSettings(Database database, AcDb.Transaction transaction, Layout layout, AcDb.Transaction fcLayoutTransaction, Database fcLayoutDatabase)
        {
            _fc1Logger.Information(FC1LoggerForWhat.SendToTaltetro, $"SectorService/GeneratePlotSettings layout={layout.ObjectId}");


            // Only acts when the layout names a plot setting the target drawing lacks; an empty
            // name or one already present leaves the dictionary untouched.
            DBDictionary plSet = (DBDictionary)transaction.GetObject(database.PlotSettingsDictionaryId, OpenMode.ForRead);
            if (layout.PlotSettingsName != "")
            {
                if (!plSet.Contains(layout.PlotSettingsName))
                {
                    plSet.UpgradeOpen();

                    // A new PlotSettings of the layout's model type is added to the target
                    // dictionary under the same name, then filled from the template's entry.
                    using (PlotSettings plotSettings = new PlotSettings(layout.ModelType))
                    {
                        plotSettings.PlotSettingsName = layout.PlotSettingsName;
                        plotSettings.AddToPlotSettingsDictionary(database);
                        transaction.AddNewlyCreatedDBObject(plotSettings, true);

                        // Requires the template's plot settings dictionary to hold an entry with
                        // this name, since DBDictionary.GetAt throws for a missing key.
                        PlotSettings templatePlotSettings = (PlotSettings)((DBDictionary)fcLayoutTransaction.GetObject(fcLayoutDatabase.PlotSettingsDictionaryId, OpenMode.ForRead)).GetAt(layout.PlotSettingsName).GetObject(OpenMode.ForRead);

                        plotSettings.CopyFrom(templatePlotSettings);
                    }
                }
            }
        }

        /// <summary>
        /// Supprime le secteur et ses objets
        /// </summary>
        /// <param name="zoning"></param>
        private void RemoveSector(Database database, AcDb.Transaction transaction, BlockTableRecord modelBtr, Zoning zoning)
        {
            _fc1Logger.Information(FC1LoggerForWhat.SendToTaltetro, "SectorService/RemoveSector zoning=" + zoning.Id);

            // The three stored handles are removed first: outline polyline, hatch, and the sector
            // layer itself.
            DrawingUtils.RemoveObject(database, transaction, zoning.Sector.PolylineId);
            DrawingUtils.RemoveObject(database, transaction, zoning.Sector.HatchId);
            DrawingUtils.RemoveObject(database, transaction, zoning.Sector.HatchLayerId);

            foreach (ObjectId id in modelBtr)
            {
                // openErased is false and forceOpenOnLockedLayer is true, so entities on the
                // locked sector layer can still be opened here and upgraded for erasing.
                var entity = transaction.GetObject(id, OpenMode.ForRead, false, true) as Entity;
                // Everything in model space whose layer name contains "ZENVERO-Sector" is erased,
                // not only the ids stored on the sector. This also catches leftovers from earlier
                // runs.
                if (entity != null && entity.Layer.Contains("ZENVERO-Sector"))
                {
                    entity.UpgradeOpen();
                    entity.Erase();
                }
            }

            // Clearing the reference lets AddSector decide afresh whether a new sector is
            // assigned.
            zoning.Sector = null;
        }

        /// <summary>
        /// Génére le hatch représentant le secteur et les périmètres de secteur
        /// </summary>
        /// <param name="database"></param>
        /// <param name="transaction"></param>
        /// <param name="zoning"></param>
        private void GenerateSectorHatch(Database database, AcDb.Transaction transaction, BlockTableRecord modelBtr, Zoning zoning, Sector sector)
        {
            _fc1Logger.Information(FC1LoggerForWhat.SendToTaltetro, "SectorService/GenerateSectorHatch zoning=" + zoning.Id);

            //Générer un calque spécifique pour les hachures
            var layerId = LayerUtils.CreateLayer(database, transaction, "ZENVERO-Sector", isPlottable: false, isLocked: true, color: null);

            // The layer is non-plottable and locked, so the sector outline and hatch do not print
            // and cannot be edited by picking; its handle is kept so SectorHatchOnOff and
            // CheckHasHatchOn can find it.
            sector.HatchLayerId = layerId.Handle.Value;

            // Every zone's polyline is gathered so the generated outline encloses all of them.
            var zonePolylineIds = new ObjectIdCollection();

            foreach (var zone in zoning.Zones)
            {
                var workHatchId = DrawingUtils.GetObjectId(database, zone.PolylineId);
                zonePolylineIds.Add(workHatchId);
            }

            // Créer contour secteur
            var polyline = GeometryUtils.CreatePngPolyline(transaction, DrawingUtils.GetObjectId(database, zoning.Zones.First().TextId), zonePolylineIds, true, null, 1.05);


            // The opacity string "100" is converted to a transparency through ColorUtils; the
            // outline shares the sector layer with the hatch.
            polyline.Transparency = new Transparency(ColorUtils.GetTransparencyRateFromOpacityString("100"));
            polyline.LayerId = layerId;

            // The outline is appended and registered before the hatch is built, because the hatch
            // loop refers to it by its id.
            var polylineId = modelBtr.AppendEntity(polyline);
            sector.PolylineId = polylineId.Handle.Value;
            transaction.AddNewlyCreatedDBObject(polyline, true);


            // Creation hatch secteur
            var hatch = new Hatch();

            // The hatch takes the outline's normal so its plane matches the boundary it fills.
            hatch.Normal = polyline.Normal;
            hatch.SetHatchPattern(HatchPatternType.PreDefined, "SOLID");
            hatch.HatchStyle = HatchStyle.Normal;
            hatch.LayerId = layerId;
            hatch.Color = new ColorConverter().ConvertFromString(Constants.SectorHatchColor) as Color;
            hatch.Transparency = new Transparency(ColorUtils.GetTransparencyRateFromOpacityString(Constants.SectorHatchTransparency));
            HatchLoopTypes loopType = HatchLoopTypes.External;


            // The hatch is made database-resident before Associative is set and the loop is
            // appended, and its handle is stored for removal, draw order and UCS changes.
            sector.HatchId = modelBtr.AppendEntity(hatch).Handle.Value;
            transaction.AddNewlyCreatedDBObject(hatch, true);



            // On défini les propriétés de l'objet
            hatch.Associative = false;

            // On créé un contour d'exclusion
            ObjectIdCollection perimeters = new ObjectIdCollection();
            // A single external loop made from the outline, so the solid fill covers the whole
            // area inside it.
            perimeters.Add(polylineId);

            // On le transmet à l'objet Hatch
            hatch.AppendLoop(loopType, perimeters);
        }

        /// <summary>
        /// On fait en sorte que les rectangles de zone soient au-dessus du hatch de secteur, que les numéros des zones soient au-dessus des rectangles des zones,
        /// et que le plan de masse/les mediaResources soient en dessous du hatch de secteur
        /// </summary>
        /// <param name="database"></param>
        /// <param name="transaction"></param>
        /// <param name="modelBtr"></param>
        /// <param name="zoning"></param>
        private void ChangeOrderEntities(Database database, AcDb.Transaction transaction, BlockTableRecord modelBtr, Zoning zoning, Sector sector)
        {
            _fc1Logger.Information(FC1LoggerForWhat.SendToTaltetro, "SectorService/ChangeOrderEntities zoning=" + zoning.Id);

            // Step 1: the sector hatch goes to the bottom of model space's draw order.
            var ids = new ObjectIdCollection();
            ids.Add(DrawingUtils.GetObjectId(database, sector.HatchId));

            var dot = (DrawOrderTable)transaction.GetObject(modelBtr.DrawOrderTableId, OpenMode.ForWrite);
            dot.MoveToBottom(ids);

            // Step 2: every zone's number text goes to the top.
            ids = new ObjectIdCollection();
            foreach (var zone in zoning.Zones)
            {
                ids.Add(DrawingUtils.GetObjectId(database, zone.TextId));
            }
            dot.MoveToTop(ids);

            ids = new ObjectIdCollection();
            // Step 3: block references, raster images and PDF underlays go to the bottom, below
            // the hatch moved in step 1, because each MoveToBottom puts its set beneath everything
            // else.
            foreach (ObjectId id in modelBtr)
            {
                // Compares exact runtime types, so only objects whose type is one of these three
                // classes are collected.
                Type type = id.GetObject(OpenMode.ForRead).GetType();
                if (type == typeof(BlockReference) || type == typeof(RasterImage) || type == typeof(PdfReference))
                    ids.Add(id);
            }
            // Skipped when model space holds none of these entity types.
            if (ids.Count > 0)
                dot.MoveToBottom(ids);

            // Step 4: zone outline hatches go to the bottom, so the final order from bottom to top
            // is outline hatches, plan entities, sector hatch, other entities, zone texts.
            ids = new ObjectIdCollection();
            foreach (var zone in zoning.Zones)
            {
                ids.Add(DrawingUtils.GetObjectId(database, zone.OutlineHatchId));
            }
            dot.MoveToBottom(ids);
        }

        /// <summary>
        /// Cacher ou afficher le hatch de sector
        /// </summary>
        /// <param name="folder"></param>
        /// <param name="off"></param>
        public void SectorHatchOnOff(Folder folder, bool off)
        {
            _fc1Logger.Information(FC1LoggerForWhat.SendToTaltetro, $"SectorService/SectorHatchOnOff folder={folder?.Id} > {off}");

            // Returns quietly when there is no folder, no zoning, no drawing file on disk or no
            // sector.
            if (folder == null || folder.Zoning == null || !folder.Zoning.DrawingFile.Exists || folder.Zoning.Sector == null)
                return;

            string filepath = folder.Zoning.DrawingFile.FullName;

            // Opens the zoning drawing through the drawing service; a null document also ends the
            // call quietly.
            var document = _drawingService.OpenDwg(filepath, false);

            if (document == null)
                return;


            // The document lock guards the write to the layer table record and is held until the
            // screen is updated.
            using (document.LockDocument())
            {
                var database = document.Database;
                using (var transaction = database.TransactionManager.StartTransaction())
                {
                    //Hatch
                    if (transaction.GetObject(DrawingUtils.GetObjectId(database, folder.Zoning.Sector.HatchLayerId), OpenMode.ForWrite) is LayerTableRecord layerHatch)
                        LayerUtils.SetOnOff(layerHatch, off);

                    transaction.Commit();
                }
                // Redraws after commit so the layer change shows on screen.
                document.Editor.UpdateScreen();
            }
        }

        /// <summary>
        /// Indique si le hatch de secteur est affiché
        /// </summary>
        /// <param name="folder"></param>
        /// <returns></returns>
        public bool CheckHasHatchOn(Folder folder)
        {
            _fc1Logger.Information(FC1LoggerForWhat.SendToTaltetro, $"SectorService/CheckHasHatchOn folder={folder?.Id}");

            if (folder == null || folder.Zoning == null || !folder.Zoning.DrawingFile.Exists || folder.Zoning.Sector == null)
                return false;

            // Unlike SectorHatchOnOff, this only looks at a document that is already open,
            // returning false when the drawing isn't open instead of opening it.
            var document = DrawingUtils.IsOpen(folder.Zoning.DrawingFile.FullName);

            if (document == null)
                return false;

            // Starts at true: a handle that doesn't resolve to a layer counts as on, and only a
            // layer whose IsOff is set yields false.
            bool hasHatch = true;

            using (document.LockDocument())
            {
                var database = document.Database;
                using (var transaction = database.TransactionManager.StartTransaction())
                {
                    //Hatch
                    if (transaction.GetObject(DrawingUtils.GetObjectId(database, folder.Zoning.Sector.HatchLayerId), OpenMode.ForWrite) is LayerTableRecord layerHatch && layerHatch.IsOff)
                        hasHatch = false;

                    transaction.Commit();
                }
            }

            return hasHatch;
        }




        public ObjectId GenerateZoneListLayout(Project project, Zoning zoning, Database database, AcDb.Transaction transaction, string exportPath, Folder folder, List<Plan> plans)
        {
            _fc1Logger.Information(FC1LoggerForWhat.SendToTaltetro, $"SectorService/GenerateZoneListLayout folder={folder.Id} path={exportPath}");

            // Stays ObjectId.Null, and is returned as such, when the template has no layout of
            // this name.
            var layoutId = ObjectId.Null;

            DBDictionary layoutDict = (DBDictionary)transaction.GetObject(database.LayoutDictionaryId, OpenMode.ForRead);

            //Si layout existe déjà, on le supprime
            try
            {
                // DBDictionary.GetAt throws when the name is missing, and the empty catch treats
                // that as nothing to delete; DeleteLayout goes through LayoutManager.Current.
                if (layoutDict.GetAt(layoutName) != ObjectId.Null)
                {
                    LayoutManager.Current.DeleteLayout(layoutName);
                }
            }
            catch (Exception)
            {
            }


            // Same detached, document-less read of the template drawing as in GenerateLayout.
            Database fcLayoutDatabase = new Database(false, true);
            fcLayoutDatabase.ReadDwgFile(FileUtils.GetResourceFilePath("FC-Layout.dwg"), FileOpenMode.OpenForReadAndAllShare, true, "");

            AcDb.Transaction fcLayoutTransaction = fcLayoutDatabase.TransactionManager.StartTransaction();

            DBDictionary fcLayoutDict = (DBDictionary)fcLayoutTransaction.GetObject(fcLayoutDatabase.LayoutDictionaryId, OpenMode.ForRead);

            if (fcLayoutDict.Contains(layoutName))
            {
                Layout fcZoneLayout = (Layout)fcLayoutDict.GetAt(layoutName).GetObject(OpenMode.ForRead);
                BlockTableRecord fcLayoutBtr = (BlockTableRecord)fcLayoutTransaction.GetObject(fcZoneLayout.BlockTableRecordId, OpenMode.ForRead);
                var entitiesIds = new ObjectIdCollection();
                foreach (ObjectId entityId in fcLayoutBtr)
                    entitiesIds.Add(entityId);

                var blockTable = (BlockTable)transaction.GetObject(database.BlockTableId, OpenMode.ForWrite);

                //Créer un nouvel espace de dessin
                using (var blockTableRecord = new BlockTableRecord())
                {
                    // Same naming rule as GenerateLayout: the template's layout count minus one.
                    blockTableRecord.Name = "*Paper_Space" + (fcLayoutDict.Count - 1);
                    blockTable.Add(blockTableRecord);
                    transaction.AddNewlyCreatedDBObject(blockTableRecord, true);

                    fcLayoutDatabase.WblockCloneObjects(entitiesIds, blockTableRecord.ObjectId, new IdMapping(), DuplicateRecordCloning.Replace, false);

                    using (var newLayout = new Layout())
                    {
                        newLayout.LayoutName = layoutName;
                        newLayout.AddToLayoutDictionary(database, blockTableRecord.ObjectId);
                        transaction.AddNewlyCreatedDBObject(newLayout, true);
                        // After CopyFrom, PlotPaperSize reflects the template layout's paper size,
                        // which the two content parts below use for placement.
                        newLayout.CopyFrom(fcZoneLayout);

                        GeneratePlotSettings(database, transaction, newLayout, fcLayoutTransaction, fcLayoutDatabase);

                        var newBtr = (BlockTableRecord)transaction.GetObject(newLayout.BlockTableRecordId, OpenMode.ForWrite);

                        // Header first, grid second; both place content downward from layoutHeight
                        // minus margeHaut, e.g. a paper height of 841 puts the header image's base
                        // at 841 − 10 − 200 = 631 and the grid top at 631 − 10 = 621.
                        GenerateZoneListLayoutSectorPart(project, zoning, database, transaction, newBtr, exportPath, folder, newLayout.PlotPaperSize.X, newLayout.PlotPaperSize.Y);
                        GenerateZoneListLayoutZonesPart(project, zoning, database, transaction, newBtr, exportPath, folder, newLayout.PlotPaperSize.X, newLayout.PlotPaperSize.Y, plans);

                        layoutId = newLayout.ObjectId;
                    }
                }
            }

            // Runs whether or not the template layout existed, releasing the template database
            // before the id is returned.
            fcLayoutTransaction.Abort();
            fcLayoutDatabase.Dispose();

            return layoutId;
        }

        private void GenerateZoneListLayoutZonesPart(Project project, Zoning zoning, Database database, AcDb.Transaction transaction, BlockTableRecord btr, string exportPath, Folder folder, double layoutWidth, double layoutHeight, List<Plan> plans)
        {
            _fc1Logger.Information(FC1LoggerForWhat.SendToTaltetro, $"SectorService/GenerateZoneListLayoutZonesPart folder={folder.Id} path={exportPath}");

            // Top-left corner of the grid: below the header image plus a gap of margeSectorLine.
            var loc = new Point3d(margeGauche, layoutHeight - margeHaut - imageSectorHeight - margeSectorLine, 0);

            var matrix3d = AcGe.Matrix3d.Identity;

            // nb starts at nbInRow so the very first zone opens a row and draws its top separator.
            double nb = nbInRow;
            bool first = true;
            double lastY = double.PositiveInfinity;
            var imgLoc = loc.Y;
            var diffY = 0.0;

            // Zones are placed alphabetically by name, left to right, nbInRow per row.
            foreach (Zone zone in zoning.Zones.OrderBy(z => z.Name))
            {
                var outlineId = DrawingUtils.GetObjectId(database, zone.WorkHatchId);

                // The zone's work hatch colour is reused for the zone name text.
                var outlineHatch = (Hatch)transaction.GetObject(DrawingUtils.GetObjectId(database, zone.WorkHatchId), OpenMode.ForWrite);
                var color = outlineHatch.Color;

                // Trace: on the first zone nb goes 11 → 12, which is ≥ 11, so a row opens and nb
                // resets to 0; zones 2 to 11 get nb 1 to 10; the 12th zone reaches 11, opens a row
                // hautCase lower and resets to 0.
                nb++;
                if (nb >= nbInRow)
                {
                    // The first row stays at the grid top; each later row moves down by hautCase
                    // before its separator is drawn.
                    if (!first)
                        loc = new Point3d(loc.X, loc.Y - hautCase, 0);
                    first = false;

                    GenerateZoneListLayoutZonePartLine(loc, longLine, btr, transaction);
                    nb = 0;
                }

                // The name is centred in its cell: left margin plus margeImageLine plus nb cells
                // plus half a cell, e.g. nb = 2 gives 10 + 2 + 208 + 52 = 272.
                var x = loc.X + margeImageLine +
                            (nb * largCase) + largCase / 2;
                // Text baseline sits margeImageLine plus the text height below the row's top line.
                var y = loc.Y - margeImageLine - hautText;

                GenerateZoneListLayoutSectorPartText(new Point3d(x, y, 0), zone.Name, hautText, btr, transaction, false, AttachmentPoint.BottomCenter, color);

                // The plan is found by comparing its Id with the zone's Id; a zone without a
                // matching plan or without a media resource gets no image.
                var currentPlan = plans.FirstOrDefault(e => e.Id == zone.Id);
                string mediaPath = currentPlan?.MediaResource == null ? null : _mediaService.GetPathInCache(currentPlan.MediaResource.Id, currentPlan.MediaResource.FileName,
                    project.Id, currentPlan.MediaResource.MimeType);
                double rotation = 0.0;
                // The image goes at the cell's left edge plus margeImageLine, imageHeight plus
                // margeImageLine below the name's baseline.
                x = loc.X + margeImageLine +
                            (nb * largCase);
                y = y - imageHeight - margeImageLine;
                // Attached only when the cached file exists and the media passes
                // IsMediaRightFormat; File.Exists(null) returns false, so a missing media path
                // skips the attach.
                if (File.Exists(mediaPath) && IsMediaRightFormat(currentPlan.MediaResource))
                    _xrefservice.AttachPdf(database, transaction, mediaPath, null, ref rotation, ref x, ref y, btr, matrix3d, 0, -imageHeight, 1, null);
                // lastY takes y after the attach call, which receives x and y by reference, and
                // later sets the closing line and the column height.
                lastY = y;
            }
            // Closing horizontal separator, margeImageLine below the last row's image position.
            loc = new Point3d(loc.X, lastY - margeImageLine, 0);
            GenerateZoneListLayoutZonePartLine(loc, longLine, btr, transaction);

            // diffY is the grid height from its top to the closing line, and becomes the length of
            // every vertical separator.
            diffY = imgLoc - (lastY - margeImageLine);
            loc = new Point3d(margeGauche, layoutHeight - margeHaut - imageSectorHeight - margeSectorLine, 0);

            // i runs from 0 to nbInRow inclusive, giving 12 vertical lines at x = 10 + 104·i, the
            // last at 1154, which equals 10 + longLine.
            for (int i = 0; i <= nbInRow; i++)
            {
                var loc1 = new Point3d(loc.X + largCase * i, loc.Y, 0);
                GenerateZoneListLayoutZonePartLine(loc1, diffY, btr, transaction, true);
            }
        }

        /// <summary>
        /// Draws a line from location, to the right by longLine or, with vert set, downward by
        /// longLine; a negative length reverses the direction, which the header frame relies on.
        /// </summary>
        private void GenerateZoneListLayoutZonePartLine(Point3d location, double longLine, BlockTableRecord btr, AcDb.Transaction transaction, bool vert = false)
        {
            var myline = new Line();
            myline.StartPoint = location;
            if (vert)
                myline.EndPoint = new Point3d(location.X, location.Y - longLine, 0.0);
            else
                myline.EndPoint = new Point3d(location.X + longLine, location.Y, 0.0);
            // ACI 7 displays white on dark backgrounds and black on light ones.
            myline.ColorIndex = 7;
            btr.AppendEntity(myline);
            transaction.AddNewlyCreatedDBObject(myline, true);
        }

        private bool IsMediaRightFormat(MediaResource media)
        {
            // Rejects a null media or one lacking Url or DownloadedPath, even when a cached file
            // exists.
            if (media == null || string.IsNullOrEmpty(media.Url) || string.IsNullOrEmpty(media.DownloadedPath))
                return false;

            // The MIME type is lower-cased before comparison, so only PDFs pass, matching the
            // AttachPdf calls that follow each check.
            if (media.MimeType.ToLower() != "application/pdf")
                return false;

            return true;
        }

        private void GenerateZoneListLayoutSectorPart(Project project, Zoning zoning, Database database, AcDb.Transaction transaction, BlockTableRecord btr, string exportPath, Folder folder, double layoutWidth, double layoutHeight)
        {
            _fc1Logger.Information(FC1LoggerForWhat.SendToTaltetro, $"SectorService/GenerateZoneListLayoutSectorPart folder={folder.Id} path={exportPath}");

            // The folder's cached PDF path, or null when the folder has no media resource; null
            // then fails File.Exists below.
            string mediaPath = folder.MediaResource == null ? null : _mediaService.GetPathInCache(folder.MediaResource.Id, folder.MediaResource.FileName,
                                project.Id, folder.MediaResource.MimeType);
            double rotation = 0.0;
            // The folder plan is inserted at the left margin with its base imageSectorHeight below
            // the top margin.
            double x = margeGauche;
            double y = layoutHeight - margeHaut - imageSectorHeight;
            var matrix3d = AcGe.Matrix3d.Identity;
            if (File.Exists(mediaPath) && IsMediaRightFormat(folder.MediaResource))
                _xrefservice.AttachPdf(database, transaction, mediaPath, null, ref rotation, ref x, ref y, btr, matrix3d, 0, imageSectorHeight, 1, null);

            // loc and loc1 are opposite corners of the header frame: loc sits 5 right of x at the
            // top margin and loc1 110 further right, with its y fixed after the last text line.
            var loc = new Point3d(x + 5, layoutHeight - margeHaut, 0);
            var loc1 = new Point3d(x + 120 - 5, layoutHeight - margeHaut, 0);

            // The folder name sits largEtiquette right of the label column and 10 below the top
            // margin, in 3.5-high text.
            var textLoc = new Point3d(x + 10 + largEtiquette, layoutHeight - margeHaut - 10, 0);

            GenerateZoneListLayoutSectorPartText(textLoc, folder.Name, 3.5, btr, transaction, false, AttachmentPoint.BottomLeft);

            // Each label/value pair sits 5 lower than the one before, the label at x + 10 and the
            // value largEtiquette to its right.
            textLoc = new Point3d(x + 10, layoutHeight - margeHaut - 10 - 10, 0);
            GenerateZoneListLayoutSectorPartText(textLoc, $"Organisation : ", hautText, btr, transaction, false, AttachmentPoint.BottomLeft);
            var textLoc1 = new Point3d(textLoc.X + largEtiquette, textLoc.Y, 0);
            GenerateZoneListLayoutSectorPartText(textLoc1, $"{project.Organization.Name}", hautText, btr, transaction, false, AttachmentPoint.BottomLeft);

            textLoc = new Point3d(textLoc.X, textLoc.Y - 5, 0);
            GenerateZoneListLayoutSectorPartText(textLoc, $"Projet : ", hautText, btr, transaction, false, AttachmentPoint.BottomLeft);
            textLoc1 = new Point3d(textLoc.X + largEtiquette, textLoc.Y, 0);
            GenerateZoneListLayoutSectorPartText(textLoc1, $"{project.Name}", hautText, btr, transaction, false, AttachmentPoint.BottomLeft);

            textLoc = new Point3d(textLoc.X, textLoc.Y - 5, 0);
            GenerateZoneListLayoutSectorPartText(textLoc, $"Génération le : ", hautText, btr, transaction, false, AttachmentPoint.BottomLeft);
            textLoc1 = new Point3d(textLoc.X + largEtiquette, textLoc.Y, 0);
            // The date uses the current culture's short date format at the moment of generation.
            GenerateZoneListLayoutSectorPartText(textLoc1, $"{DateTime.Now.ToShortDateString()}", hautText, btr, transaction, false, AttachmentPoint.BottomLeft);

            textLoc = new Point3d(textLoc.X, textLoc.Y - 5, 0);
            GenerateZoneListLayoutSectorPartText(textLoc, $"Par : ", hautText, btr, transaction, false, AttachmentPoint.BottomLeft);
            textLoc1 = new Point3d(textLoc.X + largEtiquette, textLoc.Y, 0);
            GenerateZoneListLayoutSectorPartText(textLoc1, $"{_loginService.CurrentUser.FirstName} {_loginService.CurrentUser.LastName}", hautText, btr, transaction, false, AttachmentPoint.BottomLeft);

            textLoc = new Point3d(textLoc.X, textLoc.Y - 5, 0);
            textLoc1 = new Point3d(textLoc.X + largEtiquette, textLoc.Y, 0);
            // The e-mail line carries only a value, placed under the user's name.
            GenerateZoneListLayoutSectorPartText(textLoc1, $"{_loginService.CurrentUser.Email}", hautText, btr, transaction, false, AttachmentPoint.BottomLeft);

            // nbObservations fills the Observations line and nbActions the Formulaires line.
            var (nbActions, nbObservations) = _folderService.ComputeNumberOfVisibleIssues(folder);

            // Two drops of 5 leave a blank line before the counts; the same happens again before
            // the zone count.
            textLoc = new Point3d(textLoc.X, textLoc.Y - 5, 0);
            textLoc = new Point3d(textLoc.X, textLoc.Y - 5, 0);
            GenerateZoneListLayoutSectorPartText(textLoc, $"Observations : ", hautText, btr, transaction, false, AttachmentPoint.BottomLeft);
            textLoc1 = new Point3d(textLoc.X + largEtiquette, textLoc.Y, 0);
            GenerateZoneListLayoutSectorPartText(textLoc1, $"{nbObservations}", hautText, btr, transaction, false, AttachmentPoint.BottomLeft);

            textLoc = new Point3d(textLoc.X, textLoc.Y - 5, 0);
            GenerateZoneListLayoutSectorPartText(textLoc, $"Formulaires : ", hautText, btr, transaction, false, AttachmentPoint.BottomLeft);
            textLoc1 = new Point3d(textLoc.X + largEtiquette, textLoc.Y, 0);
            GenerateZoneListLayoutSectorPartText(textLoc1, $"{nbActions}", hautText, btr, transaction, false, AttachmentPoint.BottomLeft);

            textLoc = new Point3d(textLoc.X, textLoc.Y - 5, 0);
            textLoc = new Point3d(textLoc.X, textLoc.Y - 5, 0);
            GenerateZoneListLayoutSectorPartText(textLoc, $"Zones : ", hautText, btr, transaction, false, AttachmentPoint.BottomLeft);
            textLoc1 = new Point3d(textLoc.X + largEtiquette, textLoc.Y, 0);
            GenerateZoneListLayoutSectorPartText(textLoc1, $"{zoning.Zones.Count}", hautText, btr, transaction, false, AttachmentPoint.BottomLeft);

            // The frame's bottom edge sits 5 below the zone count line.
            loc1 = new Point3d(loc1.X, textLoc.Y - 5, 0);
            var location = loc;
            var location1 = loc1;

            // Four sides from two corners: the top goes right from loc, the left side down from
            // loc, the bottom left from loc1 with a negative length, and the right side up from
            // loc1 with a negative vertical length.
            GenerateZoneListLayoutZonePartLine(location, location1.X - location.X, btr, transaction);
            GenerateZoneListLayoutZonePartLine(location, -(location1.Y - location.Y), btr, transaction, true);
            GenerateZoneListLayoutZonePartLine(location1, -(location1.X - location.X), btr, transaction);
            GenerateZoneListLayoutZonePartLine(location1, location1.Y - location.Y, btr, transaction, true);
        }

        private void GenerateZoneListLayoutSectorPartText(Point3d location, string content, double textHeight, BlockTableRecord btr, AcDb.Transaction transaction,
            bool fill = false, AttachmentPoint center = AttachmentPoint.BottomLeft, Color color = null)
        {
            // Colour defaults to ACI 7 and is replaced by color when given; fill adds a background
            // mask in ACI 2, yellow, instead of the drawing background colour.
            var myline = new MText();
            myline.Location = location;
            // Direction along +X with Rotation 0 keeps the text horizontal.
            myline.Direction = new Vector3d(imageHeight, 0.0, 0.0);
            myline.Rotation = 0.0;
            myline.ColorIndex = 7;
            myline.Contents = content;
            // The attachment point decides how Location anchors the text, e.g. BottomCenter
            // centres zone names in their cells.
            myline.Attachment = center;
            if (fill)
            {
                myline.BackgroundFill = true;
                myline.BackgroundFillColor = Color.FromColorIndex(ColorMethod.ByAci, 2);
                myline.UseBackgroundColor = false;
            }
            if (color!=null)
            {
                myline.Color = color;
            }
            myline.TextHeight = textHeight;
            btr.AppendEntity(myline);
            transaction.AddNewlyCreatedDBObject(myline, true);
        }

        /// <summary>
        /// Adapt sector to new ucs
        /// </summary>
        /// <param name="database"></param>
        /// <param name="transaction"></param>
        /// <param name="zoning"></param>
        public void ChangeSectorFromUcs(Database database, AcDb.Transaction transaction, Zoning zoning)
        {
            // The hatch is opened even on its locked layer; if the stored handle does not resolve
            // to a hatch, the call does nothing.
            if (transaction.GetObject(DrawingUtils.GetObjectId(database, zoning.Sector.HatchId), OpenMode.ForWrite, false, true) is not Hatch hatch)
                return;
            // The UCS matrix from DrawingUtils is applied to the hatch geometry in place.
            hatch.TransformBy(DrawingUtils.GetUcsMatrix(database));
        }
    }
}
