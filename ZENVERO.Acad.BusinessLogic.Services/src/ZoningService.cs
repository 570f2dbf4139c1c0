/*
 * Keeps a folder's zoning model in step with its AutoCAD drawing and publishes the result to the
 * project's remote services. Zone edits (add, rename, invalidate, delete, auto-detection,
 * prediction) run in a locked document and transaction, go through IZoneService and
 * ISectorService, and end by serializing the Zoning object back into the drawing with Save. Export
 * builds temporary layouts in a transaction that is aborted after plotting, so only the PDFs
 * remain. The publish methods then upload those PDFs and a JSON descriptor as plans and folder
 * media, or upload a zip and call a server endpoint instead. Edits to zone texts and hatches reach
 * ZoneIsModified, which is gated by the shared _isEventsActive flag and acts on the context
 * service's current folder.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using Autodesk.AutoCAD.ApplicationServices;
using ZENVERO.Acad.BusinessLogic.Services.Interfaces;
using ZENVERO.Acad.Utils;
using ZENVERO.Acad.Utils.Extensions.GeometryExtensions;
using ZENVERO.BusinessLogic.Services;
using ZENVERO.BusinessLogic.Services.Interfaces;
using ZENVERO.BusinessLogic.Utils;
using ZENVERO.BusinessLogic.Utils.Helpers;
using ZENVERO.Models.Dtos.Metadata;
using ZENVERO.Models.Enums;
using ZENVERO.Models.Models;
using ZENVERO.Models.Models.Enums;
using BELNOVIK.Switch.Utils.Extensions;
using Newtonsoft.Json;
using Serilog;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using ZENVERO.Acad.Utils.Export;
using ZENVERO.Models.Dtos.Smartzoning;
using ZENVERO.Models.Enums.Forge;
using Autodesk.AutoCAD.DatabaseServices.Filters;
using Autodesk.AutoCAD.EditorInput;
using MessageBox = System.Windows.MessageBox;
using MessageBoxButton = System.Windows.MessageBoxButton;

namespace ZENVERO.Acad.BusinessLogic.Services
{
    public class ZoningService : IZoningService
    {
        private readonly IFolderService _folderService;
        private readonly IProjectService _projectService;
        private readonly ISectorService _sectorService;
        private readonly IZoneService _zoneService;
        private readonly IPlotService _plotService;
        private readonly ILoginService _loginService;
        private readonly IPlanService _planService;
        private readonly IDrawingService _drawingService;
        private readonly ILayerService _layerService;
        private readonly IPluginContextService _pluginContextService;
        private readonly IContextService _contextService;
        private readonly IEventService _eventService;
        private readonly IExternalReferenceService _externalReferenceService;
        private readonly AutoMapper.IMapper _mapper;
        private readonly IFcDocumentService _fcDocumentService;
        private readonly IMediaService _mediaService;
        private readonly IReadDataFromMicroServices _readDataFromMicroServices;
        /// <summary>
        /// Static so that the static DrawText helper can log. Each new instance overwrites it with
        /// the logger it receives.
        /// </summary>
        private static IFC1Logger _fc1Logger;
        /// <summary>
        /// While false, ZoneIsModified returns at once, so drawing changes made in that window
        /// never delete or rename zones. EnableEvents and DisableEvents are the only writers.
        /// </summary>
        private bool _isEventsActive = true;

        public ZoningService(AutoMapper.IMapper mapper,
            IFolderService folderService, IProjectService projectService, ISectorService sectorService,
            IZoneService zoneService, IPlotService plotService, ILoginService loginService, IPlanService planService, IDrawingService drawingService, ILayerService layerService, IPluginContextService pluginContextService, IContextService contextService, IEventService eventService, IFcDocumentService fcDocumentService, IMediaService mediaService, IExternalReferenceService externalReferenceService, IReadDataFromMicroServices readDataFromMicroServices, IFC1Logger fC1Logger)
        {
            _folderService = folderService;
            _projectService = projectService;
            _sectorService = sectorService;
            _zoneService = zoneService;
            _plotService = plotService;
            _loginService = loginService;
            _planService = planService;
            _drawingService = drawingService;
            _layerService = layerService;
            _pluginContextService = pluginContextService;
            _contextService = contextService;
            _eventService = eventService;
            _externalReferenceService = externalReferenceService;
            _mapper = mapper;
            _fcDocumentService = fcDocumentService;
            _mediaService = mediaService;
            _readDataFromMicroServices = readDataFromMicroServices;
            _fc1Logger = fC1Logger;
        }

        #region Zonage

        /// <summary>
        /// Replaces Zones with a new sorted list and returns the same Zoning instance. A caller
        /// that kept a reference to the old list still holds it in the old order.
        /// </summary>
        public Zoning SortZonesByName(Zoning zoning)
        {
            _fc1Logger.Information(FC1LoggerForWhat.Communication, $"ZoningService/SortZonesByName zoning={zoning.Id}");
            zoning.Zones = zoning.Zones.NaturalOrderBy(z => z.Name).ToList();
            return zoning;
        }

        /// <summary>
        /// Gets the zoning drawing through _drawingService.OpenDwg and does nothing when that
        /// returns null. The rename is committed first, then the zones are re-sorted and
        /// serialized, so the saved data matches the committed drawing. When ignoreMtext is true,
        /// it is passed unchanged to the zone service.
        /// </summary>
        public void RenameZone(Zoning zoning, Zone zone, string newName, bool ignoreMtext = false)
        {
            _fc1Logger.Information(FC1LoggerForWhat.Communication, $"ZoningService/RenameZone zone={zone.Id} newName={newName}");
            string zoningPath = zoning.DrawingFile.FullName;
            Document openedDrawing = _drawingService.OpenDwg(zoningPath, false);
            if (openedDrawing == null)
                return;
            // The document lock is needed because AutoCAD requires it when a document is changed
            // from outside a command, for example from a palette or an object event.
            using (openedDrawing.LockDocument())
            {
                Database database = openedDrawing.Database;
                using (Transaction transaction = database.TransactionManager.StartTransaction())
                {
                    _zoneService.RenameZone(database, transaction, zone, newName, ignoreMtext);
                    transaction.Commit();
                }
                // Re-sorting is done after the rename because the new name can change the zone's
                // position in the name order.
                _ = SortZonesByName(zoning);
                Save(database, zoning);
                openedDrawing.Editor.UpdateScreen();
            }
        }

        /// <summary>
        /// Delegates the drawing work to IZoneService.InvalidateZone with ZoneIsModified as the
        /// handler. A clone of the zone is added to DeletedZones before the live instance is
        /// removed from Zones, so deleted-zone records survive later changes to the zone object.
        /// </summary>
        public void InvalidateZone(Zoning zoning, Zone zone)
        {
            _fc1Logger.Information(FC1LoggerForWhat.Communication, $"ZoningService/InvalidateZone zone={zone.Id}");
            string zoningPath = zoning.DrawingFile.FullName;
            Document openedDrawing = _drawingService.OpenDwg(zoningPath, false);
            if (openedDrawing == null)
                return;
            using (openedDrawing.LockDocument())
            {
                Database database = openedDrawing.Database;
                using (Transaction transaction = database.TransactionManager.StartTransaction())
                {
                    _zoneService.InvalidateZone(database, transaction, zone, ZoneIsModified);
                    zoning.DeletedZones.Add(zone.Clone());
                    _ = zoning.Zones.Remove(zone);
                    // The sector is rebuilt after the removal and inside the same transaction, so
                    // the committed sector no longer covers the removed zone.
                    _sectorService.AddSector(database, transaction, zoning);
                    transaction.Commit();
                }
                Save(database, zoning);
                openedDrawing.Editor.UpdateScreen();
            }
        }

        /// <summary>
        /// Follows the same sequence as InvalidateZone: a clone goes to DeletedZones, the zone
        /// leaves Zones, the sector is rebuilt and the change is committed. The only difference is
        /// that the drawing work is done by IZoneService.DeleteZone.
        /// </summary>
        public void DeleteZone(Zoning zoning, Zone zone, bool ignoreWorkHatch = false)
        {
            _fc1Logger.Information(FC1LoggerForWhat.Communication, $"ZoningService/DeleteZone zone={zone.Id}");
            string zoningPath = zoning.DrawingFile.FullName;
            Document openedDrawing = _drawingService.OpenDwg(zoningPath, false);
            if (openedDrawing == null)
                return;
            using (openedDrawing.LockDocument())
            {
                Database database = openedDrawing.Database;
                using (Transaction transaction = database.TransactionManager.StartTransaction())
                {
                    _zoneService.DeleteZone(database, transaction, zone, ignoreWorkHatch);
                    zoning.DeletedZones.Add(zone.Clone());
                    _ = zoning.Zones.Remove(zone);
                    _sectorService.AddSector(database, transaction, zoning);
                    transaction.Commit();
                }
                Save(database, zoning);
                openedDrawing.Editor.UpdateScreen();
            }
        }

        /// <summary>
        /// Runs entirely in the caller's transaction and does not commit it. ZoneIsModified is
        /// handed to the zone service with the new text and polyline, and Save writes the updated
        /// zoning only into the in-memory database.
        /// </summary>
        public void AddZone(Zoning zoning, Database database, Transaction transaction, MText text, Polyline polyline, List<Entity> islandPolylines)
        {
            _fc1Logger.Information(FC1LoggerForWhat.Communication, $"ZoningService/AddZone zone={text}");
            _zoneService.AddZone(zoning, database, transaction, text, polyline, islandPolylines, ZoneIsModified);
            _sectorService.AddSector(database, transaction, zoning);
            _ = SortZonesByName(zoning);
            Save(database, zoning);
        }

        /// <summary>
        /// Creates a Zoning only when the folder has none. Its Id is the folder id and it gets a
        /// fresh IdList, which later names the zone-list PDF and its remote document. The template
        /// (Zoning.dwt from the resources by default) is copied over any existing drawing at the
        /// target path. No zoning data is serialized into the new drawing here.
        /// </summary>
        public void AddZoningFile(Project project, Folder folder, string template = null)
        {
            _fc1Logger.Information(FC1LoggerForWhat.Communication, $"ZoningService/AddZoningFile folder={folder.Id}");

            folder.Zoning ??= new Zoning { Id = folder.Id.ToString(), IdList = Guid.NewGuid() };
            string drawingFilePath = GetDrawingFilePath(project, folder);

            template ??= FileUtils.GetResourceFilePath($"{nameof(Zoning)}.dwt");
            System.IO.File.Copy(template, drawingFilePath, true);
            folder.Zoning.DrawingFile = new FileInfo(drawingFilePath);
        }
        /// <summary>
        /// The folder's directory inside the project cache. The zoning drawing, the zoning.zip file
        /// and the Export folder all live under it.
        /// </summary>
        private string GetFolderZoningPath(Project project, Folder folder)
        {
            string projectCachePath = _projectService.GetCachePath(project);
            return Path.Combine(_folderService.GetCachePath(projectCachePath, folder));
        }

        /// <summary>
        /// Combines the folder cache directory with the drawing file name that the folder service
        /// derives from the folder.
        /// </summary>
        public string GetDrawingFilePath(Project project, Folder folder)
        {
            string zoningCachePath = GetFolderZoningPath(project, folder);
            string zoningDwgName = _folderService.GetZoningDwgName(folder);
            return Path.Combine(zoningCachePath, zoningDwgName);
        }

        /// <summary>
        /// The Export subfolder of the folder cache. Export deletes and recreates it when
        /// erasePrevious is true, and the publish steps read PDFs and JSON from it.
        /// </summary>
        public string GetExportTmpPath(Project project, Folder folder)
        {
            string projectCachePath = _projectService.GetCachePath(project);
            return Path.Combine(Path.Combine(_folderService.GetCachePath(projectCachePath, folder)), "Export");
        }

        private string GetPreviewTmpPath(Project project, Folder folder)
        {
            string projectCachePath = _projectService.GetCachePath(project);
            return Path.Combine(Path.Combine(_folderService.GetCachePath(projectCachePath, folder)), "Preview");
        }

        /// <summary>
        /// Moves the zoning drawing to the path derived from the folder's current name. CloseDwg
        /// closes the drawing first and reports whether it was open, so it is reopened afterwards
        /// only in that case.
        /// </summary>
        public void UpdateZoningFilePath(Project project, Folder folder)
        {
            _fc1Logger.Information(FC1LoggerForWhat.Communication, $"ZoningService/UpdateZoningFilePath folder={folder.Id}");
            string drawingFilePath = GetDrawingFilePath(project, folder);
            // zoning cannot be opened
            bool reopenAfter = DrawingUtils.CloseDwg(folder.Zoning.DrawingFile.FullName);
            // Any other file already at the target is deleted because FileInfo.MoveTo throws when
            // the destination exists. The comparison ignores case, so a rename that changes only
            // letter case never deletes the drawing being moved.
            if (!folder.Zoning.DrawingFile.FullName.Equals(drawingFilePath, StringComparison.InvariantCultureIgnoreCase) &&
                    System.IO.File.Exists(drawingFilePath))
                System.IO.File.Delete(drawingFilePath);
            folder.Zoning.DrawingFile.MoveTo(drawingFilePath);
            // MoveTo updates the FileInfo's path, so Save writes into the drawing at its new
            // location.
            Save(folder.Zoning);

            if (reopenAfter)
                _drawingService.OpenDwg(folder.Zoning.DrawingFile.FullName, false);
        }

        /// <summary>
        /// A drawing counts as a zoning drawing when Load finds a serialized Zoning in it. Any
        /// exception during loading yields false. Load can itself write path fixes back into the
        /// drawing.
        /// </summary>
        public bool IsZoningDrawingFile(Database database)
        {
            try
            {
                Zoning zoning = Load(database);
                return zoning != null;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Detects zones automatically by pairing ZONING polylines with texts in repeated passes
        /// until a pass adds nothing. It then rebuilds the sector, re-sorts the zones and saves
        /// into the database, all in the caller's transaction.
        /// </summary>
        public void AutoZoning(Zoning zoning, Database database, Transaction transaction)
        {
            _fc1Logger.Information(FC1LoggerForWhat.Communication, $"ZoningService/AutoZoning zoning={zoning.Id}");
            GetZoningTextsAndPolylines(zoning, database, transaction, out List<Polyline> polylines, out List<MText> texts);

            // Sorting by ascending area means smaller polylines are tried first within each pass.
            polylines = polylines.OrderBy(p => p.Area).ToList();

            // step holds the polyline count from before the last pass, and the loop stops when a
            // pass removed nothing. Example: with 5 polylines, a pass that pairs 3 leaves 2 (step
            // 5, continue). A second pass that pairs none leaves step 2 equal to count 2, so the
            // loop stops.
            int step = 0;
            while (polylines.Count > 0 && texts.Count > 0 && step != polylines.Count)
            {
                step = polylines.Count;
                DetectAndCreateZone(database, transaction, zoning, polylines, texts);
            }

            _sectorService.AddSector(database, transaction, zoning);
            _ = SortZonesByName(zoning);
            Save(database, zoning);
        }

        /// <summary>
        /// For each polyline, asks DrawingUtils for the single text it owns. Each pair found
        /// becomes a zone, with the islands taken from the same remaining list.
        /// </summary>
        private void DetectAndCreateZone(Database database, Transaction transaction, Zoning zoning, List<Polyline> polylines, List<MText> texts)
        {
            for (int i = 0; i < polylines.Count; i++)
            {
                MText text = DrawingUtils.GetPolylineUniqueText(polylines[i], texts);
                if (text != null)
                {
                    try
                    {
                        List<Entity> islandPolylines = SelectIslandsInsidePolyline(polylines, polylines[i]);
                        _zoneService.AddZone(zoning, database, transaction, text, polylines[i], islandPolylines, ZoneIsModified);
                    }
                    catch (Exception exception)
                    {
                        Log.Error($"{text.Text}: {exception}");
                        _fc1Logger.Error(FC1LoggerForWhat.Communication, exception, text.Text ?? "");
                    }

                    // The pair is removed even when AddZone threw. A failing text and polyline are
                    // therefore not tried again in the next pass, and the outer loop still counts
                    // the removal as progress.
                    _ = texts.Remove(text);
                    _ = polylines.Remove(polylines[i]);
                    // Removing the current polyline shifts the next one into slot i, so i is
                    // stepped back to avoid skipping it.
                    i--;
                }
            }
        }

        /// <summary>
        /// Returns the polylines lying directly inside currentPolyline, without an intermediate
        /// polyline between them. Example: if A contains B and B contains C, then for A only B is
        /// returned. C is excluded because it lies in B, which lies in A.
        /// </summary>
        private static List<Entity> SelectIslandsInsidePolyline(List<Polyline> polylines, Polyline currentPolyline)
        {
            List<Entity> islandPolylines = new();
            for (int i = 0; i < polylines.Count; i++)
            {
                if (!currentPolyline.ObjectId.Equals(polylines[i].ObjectId) &&
                    GeometryUtils.IsPolylineFullyInPolyline(polylines[i], currentPolyline))
                {
                    // check to see if this candidate ilsand is not in a bigger island, that is located in current zone
                    bool found = false;
                    for (int j = 0; j < polylines.Count; j++)
                    {
                        if (!currentPolyline.ObjectId.Equals(polylines[j].ObjectId) &&
                             i != j &&
                             GeometryUtils.IsPolylineFullyInPolyline(polylines[i], polylines[j]) &&
                             GeometryUtils.IsPolylineFullyInPolyline(polylines[j], currentPolyline))
                        {
                            found = true;
                            break;
                        }
                    }
                    if (!found)
                        islandPolylines.Add(polylines[i]);
                }
            }
            return islandPolylines;
        }

        /// <summary>
        /// Collects candidate boundaries and labels from model space. Boundaries are polylines on
        /// layer ZONING with more than 2 vertices that no zone already uses. Labels are ZONING
        /// texts whose handle is not already a zone's text. Objects that throw while being opened
        /// or converted are skipped.
        /// </summary>
        public void GetZoningTextsAndPolylines(Zoning zoning, Database database, Transaction transaction, out List<Polyline> polylines, out List<MText> texts)
        {
            polylines = new List<Polyline>();
            texts = new List<MText>();

            BlockTableRecord modelSpace = (BlockTableRecord)transaction.GetObject(SymbolUtilityServices.GetBlockModelSpaceId(database), OpenMode.ForRead);

            foreach (ObjectId objectId in modelSpace)
            {
                try
                {
                    // Each object is opened for write and erased objects are not opened; write
                    // access is what lets the elevation be changed below.
                    Polyline polyline = transaction.GetObject(objectId, OpenMode.ForWrite, false) as Polyline;
                    if (polyline != null && polyline.Layer == "ZONING"
                        && !IsObjectInLocalisation(zoning, database, polyline.ObjectId)
                         && polyline.NumberOfVertices > 2)
                    {
                        // The elevation is flattened to 0 on the object, opened for write, so that
                        // later 2D containment tests compare polylines on one plane.
                        polyline.Elevation = 0;
                        polylines.Add(polyline);
                    }
                    else
                    {
                        // Every non-matching object goes to ConvertAnyTextToProperMText, which can
                        // return null; only a resulting MText on layer ZONING is kept.
                        MText mText = DrawingUtils.ConvertAnyTextToProperMText(database, transaction, objectId, "ZONING");
                        if (mText != null && mText.Layer == "ZONING")
                        {
                            // Check if the id of the text we are trying to add is not already found into the current zoning
                            if (!IsObjectInLocalisation(zoning, mText.Id.Handle.Value)
                                    && !texts.Any(t => (t).ObjectId == mText.ObjectId))
                                texts.Add(mText);
                        }
                    }
                }
                catch
                {
                    continue;
                }
            }
        }

        /// <summary>
        /// Plots the zones and the sector into exportPath. With 25 zones or fewer a single
        /// ExportSub call covers everything. Larger zonings are plotted in batches of 25 by list
        /// index.
        /// </summary>
        public void Export(Zoning zoning, Database database, string exportPath, List<Zone> filter = null, bool erasePrevious = true, bool isRawExport = false, bool drawHatches = true, bool pwithSector = true)
        {
            _fc1Logger.Information(FC1LoggerForWhat.Communication, $"ZoningService/Export zoning={zoning.Id}");
            try
            {
                if (erasePrevious)
                    if (System.IO.Directory.Exists(exportPath))
                        System.IO.Directory.Delete(exportPath, true);
                // The folder is created when missing, which also covers erasePrevious being false
                // on the first export.
                if (!System.IO.Directory.Exists(exportPath))
                    System.IO.Directory.CreateDirectory(exportPath);

                // We need to set IMAGEFRAME to 2 to prevent showing plot frames and keep a clean image
                var imageFrameSysVar = Autodesk.AutoCAD.ApplicationServices.Core.Application.GetSystemVariable("IMAGEFRAME") as short?;
                // The original IMAGEFRAME value is kept so that it can be restored after plotting,
                // and only when it was changed here.
                if (imageFrameSysVar != null && imageFrameSysVar != 2)
                    Autodesk.AutoCAD.ApplicationServices.Core.Application.SetSystemVariable("IMAGEFRAME", 2);

                // Xrefs are reloaded and committed in their own transaction before any layout is
                // built, so the plots use the current external references.
                using (Transaction transaction = database.TransactionManager.StartTransaction())
                {
                    _externalReferenceService.ReloadXrefs(database, transaction);
                    transaction.Commit();
                }

                bool genSectorOnce = pwithSector;
                // Example with 60 zones: the batches cover indexes 0–24, 25–49 and 50–74, the last
                // holding only zones 50–59. The sector is generated and plotted only with the
                // first batch.
                int maxMvLayout = 25;
                if (zoning.Zones.Count <= maxMvLayout)
                {
                    ExportSub(zoning, database, exportPath, filter, genSectorOnce, -1, 0, isRawExport, drawHatches);
                }
                else
                {
                    int begin = 0;
                    int end = maxMvLayout - 1;
                    while (begin < zoning.Zones.Count)
                    {
                        ExportSub(zoning, database, exportPath, filter, genSectorOnce, begin, end, isRawExport, drawHatches);
                        end += maxMvLayout;
                        begin += maxMvLayout;
                        if (genSectorOnce)
                            genSectorOnce = false;
                    }
                }

                if (imageFrameSysVar != null && imageFrameSysVar != 2)
                    Autodesk.AutoCAD.ApplicationServices.Core.Application.SetSystemVariable("IMAGEFRAME", imageFrameSysVar);
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Resets every zone's ViewportLayoutId before a batch. The sector's ViewportId is reset
        /// only when this batch does not regenerate the sector layout.
        /// </summary>
        private void InitIds(Zoning zoning, bool withSector)
        {
            foreach (var zone in zoning.Zones)
            {
                zone.ViewportLayoutId = 0;
            }
            if (!withSector)
                zoning.Sector.ViewportId = 0;
        }

        /// <summary>
        /// Builds a layout per selected zone, plus the sector layout when withSector is true, plots
        /// them, then aborts the transaction. The export variant is RawExport when isRawExport is
        /// true, otherwise DefaultExport with hatches or NoWorkHatchExport without them.
        /// </summary>
        public void ExportSub(Zoning zoning, Database database, string exportPath, List<Zone> filter, bool withSector, int nbzoneBegin, int nbZoneEnd, bool isRawExport = false, bool drawHatches = true)
        {
            InitIds(zoning, withSector);
            using (Transaction transaction = database.TransactionManager.StartTransaction())
            {
                IExport export = isRawExport ? new RawExport(database, transaction, zoning) : drawHatches ? new DefaultExport(database, transaction, zoning) : new NoWorkHatchExport(database, transaction, zoning);
                export.PreExport();
                List<Zone> zonesAdded = new();
                foreach (Zone zone in zoning.Zones)
                {
                    // The position in Zones decides batch membership. Example: with begin 25 and
                    // end 49, the 26th to 50th zones are included.
                    int id = zoning.Zones.IndexOf(zone);
                    if (nbzoneBegin < 0 || (id >= nbzoneBegin && id <= nbZoneEnd))
                        if (filter == null || filter.Any(z => z.Id == zone.Id))
                        {
                            // A zone whose layout generation throws is left out of zonesAdded, so
                            // it gets no plot while the other zones continue.
                            try
                            {
                                _zoneService.GenerateLayout(zone, database, transaction);
                                zonesAdded.Add(zone);
                            }
                            catch (Exception)
                            {
                            }
                        }
                }
                if (withSector)
                    _sectorService.GenerateLayout(zoning.Sector, database, transaction);

                LayoutUtils.RefreshZoningLayout(database, transaction, zoning);
                _plotService.Run(zoning, export, exportPath, withSector, zonesAdded);
                // Aborting discards the generated layouts and the PreExport changes. Only the
                // files written by the plot service remain.
                transaction.Abort();
            }
        }

        /// <summary>
        /// Plots only the sector: InitIds keeps the sector's viewport id, and the plot service
        /// receives an empty zone list with withSector set to true.
        /// </summary>
        public void ExportSectorOnlySub(Zoning zoning, Database database, string exportPath, List<Zone> filter, bool isRawExport = false, bool drawHatches = true)
        {
            InitIds(zoning, true);
            using (Transaction transaction = database.TransactionManager.StartTransaction())
            {
                IExport export = isRawExport ? new RawExport(database, transaction, zoning) : drawHatches ? new DefaultExport(database, transaction, zoning) : new NoWorkHatchExport(database, transaction, zoning);
                export.PreExport();
                List<Zone> zonesAdded = new();
                _sectorService.GenerateLayout(zoning.Sector, database, transaction);
                LayoutUtils.RefreshZoningLayout(database, transaction, zoning);
                _plotService.Run(zoning, export, exportPath, true, zonesAdded);
                transaction.Abort();
            }
        }

        /// <summary>
        /// Resolves each zone's stored polyline and text handles to ObjectIds in this database and
        /// compares them with objectId.
        /// </summary>
        public bool IsObjectInLocalisation(Zoning zoning, Database database, ObjectId objectId)
        {
            foreach (Zone createdZone in zoning.Zones)
            {
                if (DrawingUtils.GetObjectId(database, createdZone.PolylineId) == objectId)
                    return true;
                if (DrawingUtils.GetObjectId(database, createdZone.TextId) == objectId)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Compares only text handles, so a polyline handle never matches here.
        /// </summary>
        public bool IsObjectInLocalisation(Zoning zoning, long textId)
        {
            foreach (Zone createdZone in zoning.Zones)
            {
                if (createdZone.TextId == textId)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Erases every model-space entity, layer and layout whose name contains "ZENVERO-", moves
        /// all zones to DeletedZones and clears the sector. The caller must commit the transaction.
        /// </summary>
        public void ResetZoning(Zoning zoning, Database database, Transaction transaction)
        {
            _fc1Logger.Information(FC1LoggerForWhat.Communication, $"ZoningService/ResetZoning zoning={zoning.Id}");
            BlockTableRecord modelSpace = (BlockTableRecord)transaction.GetObject(SymbolUtilityServices.GetBlockModelSpaceId(database), OpenMode.ForWrite);
            foreach (ObjectId objectId in modelSpace)
            {
                // The fourth argument opens entities even on locked layers, so those are erased
                // too.
                Entity entity = transaction.GetObject(objectId, OpenMode.ForWrite, false, true) as Entity;
                if (entity != null && entity.Layer.Contains("ZENVERO-"))
                {
                    entity.Erase(true);
                }
            }
            LayerTable layerTable = (LayerTable)transaction.GetObject(database.LayerTableId, OpenMode.ForWrite);
            if (layerTable != null)
            {
                // AutoCAD will not erase the current layer, so the current layer is switched to
                // ZONING before the ZENVERO- layers are erased. The lookup throws if the drawing
                // has no ZONING layer, and that case is ignored.
                var current = (LayerTableRecord)transaction.GetObject(database.Clayer, OpenMode.ForWrite);
                try
                {
                    if (current != null && current.Name != "ZONING")
                    {
                        database.Clayer = layerTable["ZONING"];
                    }
                }
                catch
                {
                }

                foreach (ObjectId objectId in layerTable)
                {
                    LayerTableRecord layerTableRecord = transaction.GetObject(objectId, OpenMode.ForWrite) as LayerTableRecord;
                    if (layerTableRecord != null && layerTableRecord.Name.Contains("ZENVERO-"))
                    {
                        layerTableRecord.Erase(true);
                    }
                }
            }
            DBDictionary dictionary = (DBDictionary)transaction.GetObject(database.LayoutDictionaryId, OpenMode.ForWrite);
            if (dictionary != null)
            {
                // The entries are copied into a list first because deleting a layout changes the
                // dictionary being enumerated.
                foreach (DBDictionaryEntry entry in dictionary.Cast<DBDictionaryEntry>().ToList())
                {
                    try
                    {
                        if (entry.Key.Contains("ZENVERO-"))
                        {
                            LayoutManager.Current.DeleteLayout(entry.Key);
                        }
                    }
                    catch
                    {

                    }
                }
            }

            // The same zone instances move to DeletedZones, not clones as in DeleteZone and
            // InvalidateZone.
            foreach (Zone z in zoning.Zones)
            {
                zoning.DeletedZones.Add(z);
            }

            zoning.Zones.Clear();
            zoning.Sector = null;

            // Writes only into the database. The caller must commit the transaction and save the
            // file for the reset to reach disk.
            Save(database, zoning);
        }

        /// <summary>
        /// Resets the zoning stored in the drawing at filePath. An open document is locked and
        /// saved under its own name. Otherwise the file is read into a side database, reset and
        /// saved back to the same path.
        /// </summary>
        public void ResetZonsing(string filePath)
        {
            _fc1Logger.Information(FC1LoggerForWhat.Communication, $"ZoningService/ResetZonsing zoning={filePath}");
            Document openedDocument = DrawingUtils.IsOpen(filePath);
            if (openedDocument != null)
            {
                using (openedDocument.LockDocument())
                {
                    Database database = openedDocument.Database;
                    using (Transaction transaction = database.TransactionManager.StartTransaction())
                    {
                        Zoning zoning = Load(database);
                        ResetZoning(zoning, database, transaction);
                        Save(database, zoning);
                        transaction.Commit();
                    }
                    // Saves to the document's own name with a backup rename, keeping the drawing's
                    // security parameters.
                    openedDocument.Database.SaveAs(openedDocument.Name, true, DwgVersion.Current, openedDocument.Database.SecurityParameters);
                }
            }
            else
            {
                // A side database with no default drawing and no document, read with shared access
                // so the file can stay open elsewhere.
                using (Database database = new Database(false, true))
                {
                    database.ReadDwgFile(filePath, FileShare.ReadWrite, false, "");
                    using (Transaction transaction = database.TransactionManager.StartTransaction())
                    {
                        Zoning zoning = Load(database);
                        ResetZoning(zoning, database, transaction);
                        Save(database, zoning);
                        transaction.Commit();
                    }
                    database.SaveAs(filePath, DwgVersion.Current);
                }
            }
        }

        /// <summary>
        /// Recolors the zones whose text, polyline or work hatch is among objectIds. Ids that match
        /// no zone are ignored. The change is committed and then the zoning is serialized into the
        /// database.
        /// </summary>
        public void SetZonesColorFromObjectId(Zoning zoning, Database database, IEnumerable<ObjectId> objectIds, string color)
        {
            _fc1Logger.Information(FC1LoggerForWhat.Communication, $"ZoningService/SetZonesColorFromObjectId zoning={zoning.Id}");
            using (Transaction transaction = database.TransactionManager.StartTransaction())
            {
                foreach (ObjectId objectId in objectIds)
                {
                    Zone zone = GetZoneBy(zoning, objectId);
                    if (zone != null)
                        _zoneService.UpdateColor(zone, color, database, transaction);
                }
                transaction.Commit();
                Save(database, zoning);
            }
        }

        /// <summary>
        /// Matches a handle against the zone's text, polyline and work hatch, and returns the first
        /// zone that matches.
        /// </summary>
        private Zone GetZoneBy(Zoning zoning, ObjectId objectId)
        {
            return zoning.Zones.FirstOrDefault(zone => zone.TextId == objectId.Handle.Value || zone.PolylineId == objectId.Handle.Value || zone.WorkHatchId == objectId.Handle.Value);
        }

        /// <summary>
        /// Reads the serialized Zoning from the drawing's data and repairs paths when the files
        /// have moved. Returns null when the drawing holds no Zoning.
        /// </summary>
        public Zoning Load(Database database)
        {
            _fc1Logger.Information(FC1LoggerForWhat.Communication, $"ZoningService/Load zoning={database.Filename}");
            string filepath = "";
            try
            {
                // When the temp path cannot be obtained, an empty path is passed to the
                // serializer.
                filepath = _pluginContextService.GetTempPath();
            }
            catch (Exception)
            {
            }
            Zoning zoning = Serializer.LoadFromDwg(database, nameof(Zoning), filepath) as Zoning;
            bool somethingChanged = false;
            string cachePath = DrawingUtils.GetRealPath(database);
            // DrawingFile is reset to where the drawing actually is, for example after the file
            // was copied or moved.
            if (zoning != null && cachePath != zoning.DrawingFile.FullName)
            {
                zoning.DrawingFile = new FileInfo(cachePath);
                somethingChanged = true;
            }

            if (zoning != null)
            {
                // A blueprint whose rooted path no longer exists is relinked to a file with the
                // same name in the zoning drawing's folder, if one exists there. Both FileInfo and
                // OriginalFileInfo are updated.
                foreach (Blueprint b in zoning.MasterLayer.blueprints)
                {
                    FileInfo fileInfo = b.FileInfo;
                    if (Path.IsPathRooted(fileInfo.FullName) && !System.IO.File.Exists(fileInfo.FullName))
                    {
                        string folderPath = Path.GetDirectoryName(cachePath);
                        folderPath = Path.Combine(folderPath, Path.GetFileName(fileInfo.FullName));
                        if (System.IO.File.Exists(folderPath))
                        {
                            b.FileInfo = new FileInfo(folderPath);
                            b.OriginalFileInfo = new FileInfo(folderPath);
                            somethingChanged = true;
                        }
                    }
                }
                // The fixes are written back into the database only when something changed. The
                // file itself is not saved here.
                if (somethingChanged)
                {
                    Save(database, zoning);
                }
                _fc1Logger.Information(FC1LoggerForWhat.Communication, $"Open zoning -> found {zoning.Zones.Count} zones");
            }
            return zoning;
        }

        /// <summary>
        /// Returns null when the folder has no name or the drawing file is missing. An open
        /// document for that path is read directly; otherwise the file is read into a side
        /// database.
        /// </summary>
        public Zoning LoadWithoutOpen(Project project, Folder folder)
        {
            _fc1Logger.Information(FC1LoggerForWhat.Communication, $"ZoningService/LoadWithoutOpen folder={folder.Id}");
            if (string.IsNullOrEmpty(folder.Name))
                return null;
            string drawingPath = GetDrawingFilePath(project, folder);
            if (string.IsNullOrEmpty(drawingPath))
                return null;
            if (!System.IO.File.Exists(drawingPath))
                return null;

            foreach (Document document in Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager)
            {
                if (DrawingUtils.GetRealPath(document.Database) == drawingPath)
                {
                    return Load(document.Database);
                }
            }

            using Database database = new(false, true);
            database.ReadDwgFile(drawingPath, FileShare.ReadWrite, false, "");
            return Load(database);
        }

        public void EnableEvents()
        {
            _isEventsActive = true;
        }

        public void DisableEvents()
        {
            _isEventsActive = false;
        }

        /// <summary>
        /// Writes the zoning into its drawing. An open document is locked and updated in memory,
        /// and it is left unsaved on disk. Otherwise the file is read, updated and saved to the
        /// same path.
        /// </summary>
        public void Save(Zoning zoning)
        {
            _fc1Logger.Information(FC1LoggerForWhat.Communication, $"ZoningService/Save zoning={zoning.Id}");

            foreach (Document document in Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager)
            {
                if (DrawingUtils.GetRealPath(document.Database) == zoning.DrawingFile.FullName)
                {
                    using (document.LockDocument())
                    {
                        Save(document.Database, zoning);
                    }
                    return;
                }
            }

            Database database = new(false, true);
            database.ReadDwgFile(zoning.DrawingFile.FullName, FileShare.ReadWrite, false, "");
            Save(database, zoning);
            database.SaveAs(zoning.DrawingFile.FullName, DwgVersion.Current);
        }

        /// <summary>
        /// Serializes the whole Zoning object into the database, replacing what Load would read
        /// back.
        /// </summary>
        public void Save(Database database, Zoning zoning)
        {
            Serializer.SaveToDwg(database, zoning);
        }

        /// <summary>
        /// Clones keep the original Id, so this returns the live zone that a clone was made from.
        /// </summary>
        public Zone GetZoneFromClone(Zoning zoning, Zone clone)
        {
            foreach (Zone createdZone in zoning.Zones)
            {
                if (createdZone.Id == clone.Id)
                    return createdZone;
            }
            return null;
        }

        /// <summary>
        /// Returns the first zone whose FolderId equals folderId, or null when none matches.
        /// </summary>
        public Zone GetZoneByFolderId(Zoning zoning, Guid folderId)
        {
            Zone createdZone = null;
            foreach (Zone dataZone in zoning.Zones)
            {
                if (dataZone.FolderId == folderId)
                {
                    createdZone = dataZone;
                    break;
                }
            }
            return createdZone;
        }

        /// <summary>
        /// Matches zone ids first. Otherwise it treats id as a secondary layer's plan id, maps it
        /// back to its zone id and searches again. Example: with a secondary mapping from zone Z to
        /// plan P, asking for P returns zone Z.
        /// </summary>
        public Zone GetZoneFromId(Zoning zoning, Guid id)
        {
            foreach (Zone createdZone in zoning.Zones)
            {
                if (createdZone.Id == id)
                    return createdZone;
            }
            if (zoning.SecondaryLayers.Any())
            {
                foreach (SecondaryLayer secondaryLayer in zoning.SecondaryLayers)
                {
                    foreach (KeyValuePair<Guid, Guid> zoneIdPlanId in secondaryLayer.ZoneIdPlanId)
                    {
                        if (zoneIdPlanId.Value == id)
                        {
                            return GetZoneFromId(zoning, zoneIdPlanId.Key);
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Returns null for the project root and when no drawing can be found. A folder without a
        /// drawing path first gets any older zoning drawing renamed into place, then it is opened
        /// and loaded. Every time a zoning is opened, the zone event handlers are attached in a
        /// committed transaction.
        /// </summary>
        public Document OpenZoning(Project project, Folder folder)
        {
            _fc1Logger.Information(FC1LoggerForWhat.Communication, $"ZoningService/OpenZoning folder={folder.Id}");
            Document document = null;
            if (folder.Id != project.Root.Id)
            {
                if (folder.Zoning?.DrawingFile == null)
                {
                    SearchAndFixOlderZoningFile(project, folder);
                    string drawingPath = GetDrawingFilePath(project, folder);
                    if (System.IO.File.Exists(drawingPath))
                    {
                        document = _drawingService.OpenDwg(drawingPath, true);
                        using (document.LockDocument())
                        {
                            folder.Zoning = Load(document.Database);
                        }
                    }
                }
                else
                {
                    document = _drawingService.OpenDwg(folder.Zoning.DrawingFile.FullName, true);
                }
            }
            if (document != null && folder.Zoning != null)
            {
                using (document.LockDocument())
                {
                    var db = document.Database;
                    using (var t = db.TransactionManager.StartTransaction())
                    {
                        InitializeEvents(db, t, folder.Zoning);
                        t.Commit();
                    }
                }
            }


            return document;
        }

        /// <summary>
        /// Used when the expected drawing name is missing. It scans the folder cache for any .dwg
        /// holding a serialized Zoning and renames the first one it finds to the expected name.
        /// </summary>
        private void SearchAndFixOlderZoningFile(Project project, Folder folder)
        {
            string drawingPath = GetDrawingFilePath(project, folder);
            if (System.IO.File.Exists(drawingPath))
                return;

            foreach (string path in Directory.EnumerateFiles(GetFolderZoningPath(project, folder), "*.dwg"))
            {
                using Database database = new(false, true);
                database.ReadDwgFile(path, FileShare.ReadWrite, false, "");
                if (Serializer.LoadFromDwg(database, nameof(Zoning), _pluginContextService.GetTempPath()) is Zoning)
                {
                    // CloseInput(true) reads the whole drawing and releases the file, so File.Move
                    // can rename it while the database is still in scope.
                    database.CloseInput(true);
                    System.IO.File.Move(path, drawingPath);
                    return;
                }
            }
        }

        /// <summary>
        /// Turns a plan into a zoning folder with the same name and parent. The folder gets a
        /// zoning drawing whose master layer is the plan's file. Plans not from Ged are deleted
        /// remotely up front and removed from the local tree at the end.
        /// </summary>
        public Folder CreatePartitioning(Project project, Plan plan)
        {
            _fc1Logger.Information(FC1LoggerForWhat.Communication, $"ZoningService/CreatePartitioning plan={plan.Id}");
            Folder folder = _folderService.CreateFolder(project, plan.Parent, plan.Name);
            if (!plan.IsFromGed)
                _planService.DeletePlanSave(project.Id, plan, _loginService.CurrentUser.AccessToken);
            if (folder.Zoning == null)
                AddZoningFile(project, folder);
            // The downloaded media file is preferred when present. Otherwise the plan's own file
            // becomes the master plan.
            if (plan.MediaResource != null && System.IO.File.Exists(plan.MediaResource.DownloadedPath))
                _layerService.SetMasterPlan(project, folder, new FileInfo(plan.MediaResource.DownloadedPath).Yield());
            else
                _layerService.SetMasterPlan(project, folder, plan.FileInfo.Yield());

            // Each master blueprint is copied from its original file to its working path, with its
            // xrefs changed along the way.
            foreach (Blueprint masterLayerBlueprint in folder.Zoning.MasterLayer.blueprints)
            {
                _drawingService.CopyAndChangeXrefs(masterLayerBlueprint.OriginalFileInfo.FullName, masterLayerBlueprint.FileInfo.FullName);
            }
            if (plan.MediaResource != null && folder.Zoning != null)
            {

                // Only the first blueprint records the media's file name as its original.
                folder.Zoning.MasterLayer.blueprints[0].OriginalFileInfo = new FileInfo(plan.MediaResource.FileName);
            }
            var xrefPath = folder.Zoning.MasterLayer.blueprints.Select(b => b.FileInfo.FullName)
                .ToList();
            // Order matters here. The xrefs are attached to the drawing file, then the zoning is
            // written into it by Save(Zoning), and only then is it opened (which hooks the events)
            // and the xrefs loaded.
            _drawingService.AttachNewXrefs(folder.Zoning.DrawingFile.FullName, xrefPath);
            Save(folder.Zoning);
            OpenZoning(project, folder);
            _drawingService.LoadXRefs(folder);

            if (!plan.IsFromGed)
                _planService.Remove(plan.Parent, plan);
            _fc1Logger.Information(FC1LoggerForWhat.Communication, $"ZoningService/CreatePartitioning result folder={folder.Id}");
            return folder;
        }

        /// <summary>
        /// Does nothing when the folder has no zoning. Otherwise it zips the drawing and its
        /// blueprints and uploads the zip, blocking until the folder service returns the updated
        /// folder.
        /// </summary>
        public Folder ZoningSave(Project project, Folder folder)
        {
            _fc1Logger.Information(FC1LoggerForWhat.Communication, $"ZoningService/ZoningSave folder={folder.Id}");

            if (folder.Zoning != null)
            {
                string zipPath = ZipZoning(project, folder);
                folder = AttachZoningFolderSave(project, folder, zipPath);
            }
            return folder;
        }

        /// <summary>
        /// Matches only text and work-hatch handles, unlike GetZoneBy, which also matches the
        /// polyline. These are the two object kinds that InitializeEvents hooks.
        /// </summary>
        public Zone GetZoneFromObjectId(Zoning zoning, ObjectId objectId)
        {
            return zoning.Zones.FirstOrDefault(z =>
                z.TextId == objectId.Handle.Value ||
                z.WorkHatchId == objectId.Handle.Value);
        }

        /// <summary>
        /// Attaches ZoneIsModified to each zone's text and work hatch, resolving the stored handles
        /// to ObjectIds in this database.
        /// </summary>
        public void InitializeEvents(Database database, Transaction transaction, Zoning zoning)
        {
            _fc1Logger.Information(FC1LoggerForWhat.Communication, $"ZoningService/InitializeEvents zoning={zoning.Id}");
            foreach (Zone zone in zoning.Zones)
            {
                ObjectId textId = DrawingUtils.GetObjectId(database, zone.TextId);
                ObjectId hatchId = DrawingUtils.GetObjectId(database, zone.WorkHatchId);
                _eventService.AddObjectEvents(transaction, textId, ZoneIsModified);
                _eventService.AddObjectEvents(transaction, hatchId, ZoneIsModified);

            }
        }
        /// <summary>
        /// Detaches ZoneIsModified from each zone's text.
        /// </summary>
        public void RemoveEvents(Database database, Transaction transaction, Zoning zoning)
        {
            _fc1Logger.Information(FC1LoggerForWhat.Communication, $"ZoningService/RemoveEvents zoning={zoning.Id}");
            foreach (Zone zone in zoning.Zones)
            {
                ObjectId textId = DrawingUtils.GetObjectId(database, zone.TextId);
                _eventService.RemoveObjectEvents(transaction, textId, ZoneIsModified);
            }
        }
        /// <summary>
        /// Set from outside. ZoneIsModified calls it after each delete or rename it performs, and
        /// its return value is ignored.
        /// </summary>
        public Func<bool> UpdatePaletteContent { get; set; }

        #endregion Zonage
        #region API

        /// <summary>
        /// Blocks on the upload. Exceptions from the task surface wrapped in an AggregateException.
        /// </summary>
        private Folder AttachZoningFolderSave(Project project, Folder folder, string zipPath)
        {
            return Task.Run(() => _folderService.AttachZoningFolderChunkSave(project, folder, zipPath)).Result;
        }

        /// <summary>
        /// Returns the recorded path when that file exists. Otherwise it returns a file with the
        /// same name in folderPath if one exists there, and the recorded path again if not.
        /// </summary>
        private string GetFileLocalIfPathIsFalse(string filePath, string folderPath)
        {
            if (System.IO.File.Exists(filePath))
                return filePath;
            string filePathLocal = Path.Combine(folderPath, Path.GetFileName(filePath));
            if (System.IO.File.Exists(filePathLocal))
                return filePathLocal;
            return filePath;
        }

        /// <summary>
        /// Lists master blueprints, then every secondary layer's blueprints, then the zoning
        /// drawing last. Missing blueprints fall back to copies beside the drawing.
        /// </summary>
        private IEnumerable<string> GetFilesToZip(Folder folder)
        {
            string folderPath = Path.GetDirectoryName(folder.Zoning.DrawingFile.FullName);
            List<string> filesToZipPath = new();
            foreach (Blueprint b in folder.Zoning.MasterLayer.blueprints)
            {
                string filePath = GetFileLocalIfPathIsFalse(b.FileInfo.FullName, folderPath);
                filesToZipPath.Add(filePath);
            }
            foreach (SecondaryLayer s in folder.Zoning.SecondaryLayers)
            {
                foreach (Blueprint b in s.blueprints)
                {
                    string filePath = GetFileLocalIfPathIsFalse(b.FileInfo.FullName, folderPath);
                    filesToZipPath.Add(filePath);
                }
            }
            filesToZipPath.Add(folder.Zoning.DrawingFile.FullName);
            return filesToZipPath;
        }
        /// <summary>
        /// Writes zoning.zip in the folder cache, replacing any earlier one. The archive is flat,
        /// with each entry named by file name only.
        /// </summary>
        private string ZipZoning(Project project, Folder folder)
        {
            _fc1Logger.Information(FC1LoggerForWhat.Communication, $"ZoningService/ZipZoning folder={folder.Id}");
            string projectCachePath = _projectService.GetCachePath(project);
            string folderCachePath = _folderService.GetCachePath(projectCachePath, folder);

            IEnumerable<string> filesToZipPath = GetFilesToZip(folder);
            string zipPath = Path.Combine(folderCachePath, "zoning.zip");
            if (System.IO.File.Exists(zipPath))
            {
                System.IO.File.Delete(zipPath);
            }
            using (MemoryStream memoryStream = new())
            {
                // leaveOpen is true so the MemoryStream stays usable after the archive is
                // disposed, which is when the archive writes its central directory.
                using (ZipArchive zipArchive = new(memoryStream, ZipArchiveMode.Create, true, Encoding.UTF8))
                {
                    foreach (string fileToZipPath in filesToZipPath)
                    {
                        // Files are opened with shared read-write access, so a drawing that is
                        // open in AutoCAD can still be read.
                        using (FileStream fileStream = System.IO.File.Open(fileToZipPath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                        {
                            // The whole file is buffered. Convert.ToInt32 throws OverflowException
                            // for a file larger than int.MaxValue bytes.
                            int blobSize = Convert.ToInt32(fileStream.Length);
                            byte[] blob = new byte[blobSize];
                            fileStream.Read(blob, 0, blobSize);

                            using (Stream entryStream = zipArchive.CreateEntry(Path.GetFileName(fileToZipPath), CompressionLevel.Optimal).Open())
                            using (BinaryWriter binaryWriter = new(entryStream))
                            {
                                binaryWriter.Write(blob);
                            }
                        }
                    }
                }
                // FileMode.Create truncates any existing file before the buffered archive is
                // copied in from the start.
                using (FileStream memoryFile = new(zipPath, FileMode.Create))
                {
                    memoryStream.Seek(0, SeekOrigin.Begin);
                    memoryStream.CopyTo(memoryFile);
                }

            }
            return zipPath;
        }
        /// <summary>
        /// Decides whether publishing can go through the server endpoint. Any PDF among the zipped
        /// files rules it out, and so do more than maxSize bytes in total. A drawing path longer
        /// than 240 characters rules it out when a file other than .pdf or .dwg is present. Too
        /// many plots rule it out as well.
        /// </summary>
        private bool IsExportForgePossible(Project project, Folder folder)
        {
            int exportForgeLimitLayout = 50;
            int maxSize = 31457280; //30 Mo
            long size = 0;
            bool forgePossible = true;
            bool filesToZipContainsNotJpg = false;

            foreach (string filePath in GetFilesToZip(folder))
            {
                FileInfo f = new FileInfo(filePath);
                string extension = Path.GetExtension(filePath);
                if (string.Compare(extension, ".pdf", StringComparison.InvariantCultureIgnoreCase) == 0)
                {
                    forgePossible = false;
                    break;
                }
                if (string.Compare(extension, ".pdf", StringComparison.InvariantCultureIgnoreCase) != 0 && string.Compare(extension, ".dwg", StringComparison.InvariantCultureIgnoreCase) != 0)
                    filesToZipContainsNotJpg = true;
                size += f.Length;
            }

            if (size > maxSize)
                forgePossible = false;
            if (filesToZipContainsNotJpg && folder.Zoning.DrawingFile.FullName.Length > 240)
                forgePossible = false;

            // The plot count is the zones times the published layers. Example: 10 zones with the
            // master and 2 secondary layers published make 30 plots, which is within 50. With 20
            // zones the same layers make 60 plots, which is too many.
            int layoutCount = folder.Zoning.Zones.Count;
            int plotCount = 0;
            if (folder.Zoning.MasterLayer.ToBePublished)
                plotCount = 1;
            plotCount += folder.Zoning.SecondaryLayers.Where(s => s.ToBePublished).Count();
            if ((layoutCount * plotCount) > exportForgeLimitLayout)
                forgePossible = false;

            return forgePossible;
        }
        /// <summary>
        /// Builds the endpoint URL from the project and folder ids and sends a POST with the user's
        /// token. The request runs on the thread pool and is not awaited, with NoContent as the
        /// expected status.
        /// </summary>
        private void PublishFolderForge(Project project, Folder folder)
        {
            _fc1Logger.Information(FC1LoggerForWhat.Communication, $"ZoningService/PublishFolderForge folder={folder.Id}");
            string token = _loginService.CurrentUser.AccessToken;
            string projectId = project.Id;
            Guid folderId = folder.Id;

            string url = string.Format(_pluginContextService.GetApiEndPoint(nameof(AzureMicroServices.apiSendToForge)), projectId, folderId);
            var request = _readDataFromMicroServices.CreateWebRequest(url, "POST", token);
            _ = Task.Run(() => _readDataFromMicroServices.UseWebResquest(request, HttpStatusCode.NoContent));
        }
        #endregion

        #region Publish Zoning Folder
        /// <summary>
        /// Exports and publishes each layer that is to be published, with only that layer selected
        /// during its export. The sector and JSON go out with the first published layer, which is
        /// the master when it is published. Each layer's IsSelected is saved first and restored at
        /// the end.
        /// </summary>
        private void PublishFolderLocal(Project project, Folder folder, Zoning zoning, Database database, List<Zone> zones = null)
        {
            _fc1Logger.Information(FC1LoggerForWhat.Communication, $"ZoningService/PublishFolderLocal folder={folder.Id}");
            string exportPath = GetExportTmpPath(project, folder);

            folder.Zoning.MasterLayer.SavIsSelected = folder.Zoning.MasterLayer.IsSelected;
            folder.Zoning.MasterLayer.IsSelected = false;
            foreach (SecondaryLayer secondaryLayer in folder.Zoning.SecondaryLayers)
            {
                secondaryLayer.SavIsSelected = secondaryLayer.IsSelected;
                secondaryLayer.IsSelected = false;
            }

            // pWithSector starts true only for the master layer. Afterwards it is false for all
            // secondary layers, so they never regenerate the sector.
            bool pWithSector = true;
            if (folder.Zoning.MasterLayer.ToBePublished)
            {
                folder.Zoning.MasterLayer.IsSelected = true;
                _drawingService.LoadXRefs(folder);
                Export(zoning, database, exportPath, zones, true, false, false, pWithSector);
                Folder folderPublishResult = PublishZoning(project, folder, zoning, exportPath, database, folder.Zoning.MasterLayer, pWithSector);
                folder.MediaResource = folderPublishResult.MediaResource;
                folder.ZoningJson = folderPublishResult.ZoningJson;
                folder.Zoning.MasterLayer.IsSelected = false;
            }
            pWithSector = false;
            foreach (SecondaryLayer secondaryLayer in folder.Zoning.SecondaryLayers)
            {
                if (secondaryLayer.ToBePublished)
                {
                    secondaryLayer.IsSelected = true;
                    _drawingService.LoadXRefs(folder);
                    Export(zoning, database, exportPath, zones, true, false, false, pWithSector);
                    PublishZoning(project, folder, zoning, exportPath, database, secondaryLayer, pWithSector);
                    secondaryLayer.IsSelected = false;
                    pWithSector = false;
                }
            }
            // When the master layer is not published, the sector is still plotted and published on
            // its own, with the master layer selected.
            if (!folder.Zoning.MasterLayer.ToBePublished)
            {
                folder.Zoning.MasterLayer.IsSelected = true;
                _drawingService.LoadXRefs(folder);
                ExportSectorOnlySub(zoning, database, exportPath, null, false, false);
                Folder folderPublishResult = PublishZoningWithLayersOnlySector(project, folder, zoning, exportPath, database);
                folder.MediaResource = folderPublishResult.MediaResource;
                folder.ZoningJson = folderPublishResult.ZoningJson;
                folder.Zoning.MasterLayer.IsSelected = false;
            }

            // Layers that are not published still have their existing plans renamed or moved to
            // match the zones, but only when secondary layers exist.
            if (folder.Zoning.SecondaryLayers.Any())
            {
                if (!folder.Zoning.MasterLayer.ToBePublished)
                {
                    PublishZoningRenameZones(project, folder, zoning, folder.Zoning.MasterLayer);
                }
                foreach (SecondaryLayer secondaryLayer in folder.Zoning.SecondaryLayers)
                {
                    if (!secondaryLayer.ToBePublished)
                    {
                        PublishZoningRenameZones(project, folder, zoning, secondaryLayer);
                    }
                }
            }

            folder.Zoning.MasterLayer.IsSelected = folder.Zoning.MasterLayer.SavIsSelected;
            foreach (SecondaryLayer secondaryLayer in folder.Zoning.SecondaryLayers)
            {
                secondaryLayer.IsSelected = secondaryLayer.SavIsSelected;
            }
            _drawingService.LoadXRefs(folder);
            // The folder ends up holding the zoning instance that was passed in and published.
            folder.Zoning = zoning;
        }

        /// <summary>
        /// Chooses the plan id written for each zone in the JSON. Without a project, the id stays
        /// the zone id unless the master layer is unpublished and has no mapping for the zone; then
        /// the last published secondary layer mapping the zone wins. With a project, a zone id that
        /// names no plan is replaced by the first secondary mapping whose plan exists.
        /// </summary>
        private Guid GetPlanIdFromZoneAndLayers(Project project, Zoning zoning, Zone zone)
        {
            Guid planId = zone.Id;
            if (project == null)
            {
                if (zoning.MasterLayer != null && !zoning.MasterLayer.ToBePublished && zoning.MasterLayer.ZoneIdPlanId != null &&
                    !zoning.MasterLayer.ZoneIdPlanId.ContainsKey(zone.Id))
                {
                    foreach (SecondaryLayer l in zoning.SecondaryLayers)
                    {
                        if (l.ToBePublished && l.ZoneIdPlanId != null && l.ZoneIdPlanId.ContainsKey(zone.Id))
                        {
                            planId = l.ZoneIdPlanId[zone.Id];
                        }
                    }
                }
                return planId;
            }
            if (_planService.GetPlanFromId(project.Root, planId) == null)
            {
                foreach (SecondaryLayer secondaryLayer in zoning.SecondaryLayers)
                {
                    if (secondaryLayer.ZoneIdPlanId != null && secondaryLayer.ZoneIdPlanId.ContainsKey(zone.Id))
                    {
                        var newPlanId = secondaryLayer.ZoneIdPlanId[zone.Id];
                        if (_planService.GetPlanFromId(project.Root, newPlanId) != null)
                        {
                            planId = newPlanId;
                            break;
                        }
                    }
                }
            }
            return planId;
        }
        /// <summary>
        /// Generate a json descriptor file, describing zones coordinates, color and id.
        /// </summary>
        /// <param name="zoning">Current zoning</param>
        /// <param name="database">Zoning database</param>
        /// <param name="exportPath">Destination path for the json</param>
        public void GenerateFolderJson(Zoning zoning, Database database, string exportPath, bool pdfHasHatches, Project project = null)
        {
            _fc1Logger.Information(FC1LoggerForWhat.Communication, $"ZoningService/GenerateFolderJson zoning={zoning.Id}");
            // The transaction is aborted at the end, so the sector change below is used only for
            // reading coordinates and never kept.
            using (Transaction transaction = database.TransactionManager.StartTransaction())
            {
                //Change the sector dwg to wcs
                _sectorService.ChangeSectorFromUcs(database, transaction, zoning);

                FolderWrapperDto folderWrapperDto = new()
                {
                    Folder = new FolderMetadataDto
                    {
                        Localisations = zoning.Zones.Select(zone => new LocalisationMetadataDto
                        {
                            Id = GetPlanIdFromZoneAndLayers(project, zoning, zone).ToString(),
                            Type = "Plans",
                            Color = _zoneService.GetColor(database, transaction, zone),
                            Coordinates = _zoneService.GetCoordinate(database, transaction, zoning, zone),
                            TextCoordinates = _zoneService.GetTextCoordinate(database, transaction, zoning, zone),
                            IslandsCoordinates = _zoneService.GetislandsCoordinate(database, transaction, zoning, zone),
                        }).ToList(),
                        PdfHasHatches = pdfHasHatches
                    },
                };
                // Written as {zoning.Id}.json, the name PublishZoningWithLayers and
                // PublishZoningWithLayersOnlySector look for when uploading the folder JSON.
                System.IO.File.WriteAllText(Path.Combine(exportPath, zoning.Id + ".json"), JsonConvert.SerializeObject(folderWrapperDto, Formatting.Indented));
                transaction.Abort();
            }
        }

        /// <summary>
        /// Publishes only the zones selected in the folder's locations. Returns the folder
        /// unchanged when it has no zoning, no layer is to be published, or no zone is selected.
        /// Otherwise it exports locally, saves the drawing, uploads the zip and refreshes the
        /// project's folder and plan lists.
        /// </summary>
        public Folder PublishFolderZones(Project project, Folder folder)
        {
            _fc1Logger.Information(FC1LoggerForWhat.Communication, $"ZoningService/PublishFolderZones folder={folder.Id}");
            if (folder.Zoning == null)
                return folder;
            if (!folder.Zoning.MasterLayer.ToBePublished)
            {
                if (!folder.Zoning.SecondaryLayers.Any(s => s.ToBePublished))
                    return folder;
            }

            // Only locations that are selected and are zones count. Their list is passed to Export
            // as the filter.
            List<Zone> zones = folder.Locations.Where(l => l.Selected && l is Zone).Cast<Zone>().ToList();
            if (!zones.Any())
                return folder;
            Document drawing = OpenZoning(project, folder);
            using (drawing.LockDocument())
            {
                Database database = drawing.Database;
                Zoning zoning = folder.Zoning;
                if (zoning != null)
                {
                    _drawingService.ChangeXRefToRelative(folder);
                    PublishFolderLocal(project, folder, zoning, database, zones);
                    Save(database, zoning);
                    drawing.Database.SaveAs(drawing.Name, true, DwgVersion.Current, drawing.Database.SecurityParameters);
                    Folder folderPublishResult = ZoningSave(project, folder);
                    folder.ZoningMedia = folderPublishResult.ZoningMedia;
                    // These calls are made for their effect, and their results are discarded.
                    _ = _projectService.GetProjectFoldersUpdatedList(project.Id, _loginService.CurrentUser.AccessToken);
                    _ = _projectService.GetProjectPlansUpdatedList(project.Id, _loginService.CurrentUser.AccessToken);
                }
            }
            return folder;
        }
        /// <summary>
        /// 1) Generate Json & Pdf
        /// 2) Publish to ged if needed
        /// </summary>
        /// <param name="folder">Current Folder</param>
        public Folder PublishFolder(Project project, Folder folder, bool close, List<string> initialDocuments)
        {
            _fc1Logger.Information(FC1LoggerForWhat.Communication, $"ZoningService/PublishFolder folder={folder.Id}");
            // The parent is captured first and reassigned before returning, so the returned folder
            // keeps the parent it came in with.
            Folder parent = folder.Parent;
            Document drawing = OpenZoning(project, folder);

            if (folder.Zoning != null)
            {
                if (folder.Zoning.MasterLayer.ToBePublished || folder.Zoning.SecondaryLayers.Any(s => s.ToBePublished))
                {
                    if (drawing != null)
                    {
                        if (folder.Zoning?.DrawingFile.Exists ?? false)
                        {

                            using (drawing.LockDocument())
                            {
                                Database database = drawing.Database;
                                Zoning zoning = folder.Zoning;
                                if (zoning != null)
                                {
                                    bool forceLocalPlot = _projectService.IsForceLocalPlot(project);
                                    _drawingService.ChangeXRefToRelative(folder);
                                    // Publishing needs at least one zone and a sector. Otherwise
                                    // the drawing is left untouched apart from the relative-xref
                                    // change.
                                    if (zoning.Zones.Any() && zoning.Sector != null)
                                    {
                                        // The server path uploads no PDFs. It only fills in folder
                                        // and plan ids for the published layers, saves and uploads
                                        // the zip, then calls the endpoint.
                                        if (!forceLocalPlot && IsExportForgePossible(project, folder))
                                        {
                                            if (zoning.MasterLayer.ToBePublished)
                                            {
                                                PublishZoningWithLayersComputeIds(project, folder, zoning, database, zoning.MasterLayer);
                                            }
                                            foreach (SecondaryLayer secondaryLayer in zoning.SecondaryLayers)
                                            {
                                                if (secondaryLayer.ToBePublished)
                                                {
                                                    PublishZoningWithLayersComputeIds(project, folder, zoning, database, secondaryLayer);
                                                }
                                            }
                                            Save(database, zoning);
                                            drawing.Database.SaveAs(drawing.Name, true, DwgVersion.Current, drawing.Database.SecurityParameters);
                                            Folder folderPublishResult = ZoningSave(project, folder);
                                            folder.ZoningMedia = folderPublishResult.ZoningMedia;
                                            PublishFolderForge(project, folder);
                                        }
                                        else
                                        {
                                            // The local path plots and uploads each zone's PDF and
                                            // the sector itself, then saves, uploads the zip and
                                            // refreshes the project lists.
                                            PublishFolderLocal(project, folder, zoning, database);
                                            Save(database, zoning);
                                            drawing.Database.SaveAs(drawing.Name, true, DwgVersion.Current, drawing.Database.SecurityParameters);
                                            Folder folderPublishResult = ZoningSave(project, folder);
                                            folder.ZoningMedia = folderPublishResult.ZoningMedia;
                                            _ = _projectService.GetProjectFoldersUpdatedList(project.Id, _loginService.CurrentUser.AccessToken);
                                            _ = _projectService.GetProjectPlansUpdatedList(project.Id, _loginService.CurrentUser.AccessToken);

                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                try
                {
                    // The drawing is closed only when asked and when it was not among the
                    // documents open before publishing began. Failures while closing are ignored.
                    if (close && drawing != null && !initialDocuments.Contains(drawing.Name))
                    {
                        DrawingUtils.CloseDwg(DrawingUtils.GetRealPath(drawing.Database));
                    }
                }
                catch { }
            }

            // Subfolders are published recursively and always closed afterwards. Each result
            // replaces the subfolder in Locations.
            for (int i = 0; i < folder.Locations.Count; i++)
            {
                if (folder.Locations[i] is Folder subFolder)
                {
                    folder.Locations[i] = PublishFolder(project, subFolder, true, initialDocuments);
                }

            }

            folder.Parent = parent;
            return folder;
        }

        private Folder PublishZoning(Project project, Folder folder, Zoning zoning, string exportPath, Database database, Layer layer, bool withSector)
        {
            _fc1Logger.Information(FC1LoggerForWhat.Communication, $"ZoningService/PublishZoning folder={folder.Id} layer={layer.Id}");
            return PublishZoningWithLayers(project, folder, zoning, exportPath, database, layer, withSector); ;
        }

        /// <summary>
        /// Removes a layer suffix from a plan name. Example: "A1 - Main plan" with an unnamed
        /// master gives "A1". "A1 - Electric" with a secondary layer named Electric gives "A1". A
        /// name with no known suffix is only trimmed.
        /// </summary>
        public string ExtractNameFromPlanName(string planName, Zoning zoning)
        {
            string fullPlanName = planName;

            string layerName = zoning.MasterLayer.Name;
            if (string.IsNullOrEmpty(layerName)) layerName = "- Main plan";
            else layerName = "- " + layerName;
            if (fullPlanName.Contains(layerName))
            {
                return fullPlanName.Replace(layerName, "").Trim();
            }
            else
            {
                foreach (var layer in zoning.SecondaryLayers)
                {
                    var suffixName = "- " + layer.Name;
                    if (fullPlanName.Contains(suffixName))
                    {
                        return fullPlanName.Replace(suffixName, "").Trim();
                    }
                }
            }
            return fullPlanName.Trim();
        }

        /// <summary>
        /// Example: zone "A1" with a layer named "Electric" gives "A1 - Electric". An unnamed
        /// master layer gives "A1 - Main plan" when secondary layers exist, and "A1" otherwise.
        /// </summary>
        public string ComputePlanName(Layer layer, Zone zone, bool hasLayers)
        {
            string planName = zone.Name;
            if (layer != null && !string.IsNullOrEmpty(layer.Name))
            {
                planName += " - " + layer.Name;
            }
            else if ((layer != null && layer is MasterLayer) && hasLayers && string.IsNullOrEmpty(layer.Name))
                planName += " - Main plan";
            return planName;
        }

        /// <summary>
        /// A master layer's plan id is always the zone id. A secondary layer uses its stored
        /// mapping. An unmapped zone gets a new Guid on every call, so callers record it with
        /// SetPlanIdFromLayer.
        /// </summary>
        public Guid ComputePlanIdFromLayer(Layer layer, Zone zone)
        {
            Guid planId = Guid.NewGuid();
            if (layer is MasterLayer)
                planId = zone.Id;
            else if (layer != null && layer.ZoneIdPlanId != null && layer.ZoneIdPlanId.ContainsKey(zone.Id))
            {
                planId = layer.ZoneIdPlanId[zone.Id];
            }
            return planId;
        }

        /// <summary>
        /// Inserts or overwrites the zone's plan id in the layer's map, creating the map when it is
        /// null. A null layer is ignored.
        /// </summary>
        private void SetPlanIdFromLayer(Layer layer, Zone zone, Guid planId)
        {
            if (layer != null)
            {
                if (layer.ZoneIdPlanId == null)
                {
                    layer.ZoneIdPlanId = new Dictionary<Guid, Guid>();
                }
                // Check if this zone already exist in this plan
                if (layer.ZoneIdPlanId.ContainsKey(zone.Id))
                {
                    layer.ZoneIdPlanId[zone.Id] = planId;
                }
                else
                    layer.ZoneIdPlanId.Add(zone.Id, planId);
            }
        }

        /// <summary>
        /// Re-keys every layer map entry from oldId to newId and keeps its plan id. Layers without
        /// an entry for oldId are left unchanged.
        /// </summary>
        private void RenumZoneIdInLayers(Guid oldId, Guid newId, Zoning zoning)
        {
            foreach (SecondaryLayer sec in zoning.SecondaryLayers)
            {
                if (sec.ZoneIdPlanId != null)
                {
                    if (sec.ZoneIdPlanId.ContainsKey(oldId))
                    {
                        Guid value = sec.ZoneIdPlanId[oldId];
                        sec.ZoneIdPlanId.Remove(oldId);
                        sec.ZoneIdPlanId.Add(newId, value);
                    }
                }
            }
            if (zoning.MasterLayer.ZoneIdPlanId != null)
            {
                if (zoning.MasterLayer.ZoneIdPlanId.ContainsKey(oldId))
                {
                    Guid value = zoning.MasterLayer.ZoneIdPlanId[oldId];
                    zoning.MasterLayer.ZoneIdPlanId.Remove(oldId);
                    zoning.MasterLayer.ZoneIdPlanId.Add(newId, value);
                }
            }

        }

        /// <summary>
        /// For a layer that is not published, updates the existing plan of each zone that has a
        /// folder. It renames the plan to the computed name and moves it under the zone's folder.
        /// Remote renames are sent only when the name or parent changed.
        /// </summary>
        private void PublishZoningRenameZones(Project project, Folder folder, Zoning zoning, Layer layer)
        {
            _fc1Logger.Information(FC1LoggerForWhat.Communication, $"ZoningService/PublishZoningRenameZones folder={folder.Id}");
            Folder newFolder = folder;
            foreach (Zone zone in zoning.Zones)
            {
                if (zone.FolderId != null)
                {
                    newFolder = _folderService.GetFolderById(project.Root, zone.FolderId.Value);
                    if (newFolder != null)
                    {
                        Guid planId = ComputePlanIdFromLayer(layer, zone);
                        string planName = ComputePlanName(layer, zone, zoning.SecondaryLayers.Any());
                        Plan plan = _planService.GetPlanFromId(project.Root, planId);
                        if (plan != null)
                        {
                            // When the plan sits under another folder, it is removed there and
                            // added to the zone's folder after the remote rename.
                            bool changeParent = plan.Parent.Id != newFolder.Id;
                            Folder oldParrent = plan.Parent;
                            if (changeParent)
                                _planService.Remove(oldParrent, plan);

                            if (plan.Name != planName || changeParent)
                            {
                                plan.Name = planName;
                                plan.Parent = newFolder;
                                _planService.RenamePlanSave(project, plan, _loginService.CurrentUser.AccessToken);
                            }
                            if (changeParent)
                                _folderService.AddPlan(newFolder, plan);

                        }
                    }
                }
            }
        }

        /// <summary>
        /// Uploads the PDFs of one layer from exportPath. With secondary layers present, each zone
        /// with a PDF gets its own subfolder, which is created, renamed or recreated to match the
        /// remote state. Each PDF then updates the zone's existing plan or creates a new one, and
        /// the plan id is recorded in the layer's map. Finally the sector PDF and JSON are attached
        /// to the folder when withSector is true.
        /// </summary>
        private Folder PublishZoningWithLayers(Project project, Folder folder, Zoning zoning, string exportPath, Database database, Layer layer, bool withSector)
        {
            _fc1Logger.Information(FC1LoggerForWhat.Communication, $"ZoningService/PublishZoningWithLayers folder={folder.Id}");
            Folder currentFolder = folder;
            foreach (Zone zone in zoning.Zones)
            {
                string pdfZonePath = Path.Combine(exportPath, $"{zone.Id}.pdf");
                if (zoning.SecondaryLayers.Any() && System.IO.File.Exists(pdfZonePath))
                {
                    Guid? folderId = zone.FolderId;
                    if (folderId != null)
                    {
                        currentFolder = _folderService.GetFolderById(project.Root, folderId.Value);
                    }
                    if (folderId != null && currentFolder != null)
                    {
                        // A subfolder missing remotely or disabled there is removed locally. A
                        // disabled one also loses its id, so a fresh folder is created below.
                        Folder folderSave = _folderService.GetFolderSave(project, folderId.Value, _loginService.CurrentUser.AccessToken);
                        if (folderSave == null || !folderSave.Enabled)
                        {
                            _folderService.Remove(currentFolder.Parent, currentFolder);
                            currentFolder = null;
                        }
                        if (folderSave != null && !folderSave.Enabled)
                        {
                            folderId = null;
                        }
                    }
                    if (folderId == null || currentFolder == null)
                    {
                        // A new id is proposed to CreateFolder, and the id of the folder actually
                        // returned is what the zone keeps.
                        zone.FolderId = Guid.NewGuid();
                        currentFolder = _folderService.CreateFolder(project, folder, zone.Name, zone.FolderId);
                        zone.FolderId = currentFolder.Id;
                    }
                    else
                    {
                        if (currentFolder.Name != zone.Name)
                        {
                            _folderService.Rename(currentFolder, zone.Name);
                            _folderService.RenameFolderSave(project, currentFolder, _loginService.CurrentUser.AccessToken);
                        }
                    }
                }

                if (System.IO.File.Exists(pdfZonePath))
                {
                    Guid planId = ComputePlanIdFromLayer(layer, zone);
                    string planName = ComputePlanName(layer, zone, zoning.SecondaryLayers.Any());

                    Plan plan = _planService.GetPlanFromId(project.Root, planId);
                    if (plan != null)
                    {
                        bool changeParent = plan.Parent.Id != currentFolder.Id;
                        Folder oldParrent = plan.Parent;
                        if (changeParent)
                            _planService.Remove(oldParrent, plan);

                        plan.Name = planName;
                        plan.Parent = currentFolder;
                        Plan planUpdated = Task.Run(() => _planService.ModifyPlanSaveAsync(project, plan, _loginService.CurrentUser.AccessToken, new FileInfo(pdfZonePath), "application/pdf")).Result;

                        // A plan that the server reports as disabled is dropped from its parent
                        // and recreated below with the same id.
                        if (!planUpdated.Enabled)
                        {
                            if (!changeParent)
                                _planService.Remove(oldParrent, plan);
                            plan = null;
                        }
                        else
                        {
                            plan.MediaResource = planUpdated.MediaResource;
                            string pathPlanDownloaded = _planService.CopyFromLocalToCache(plan.MediaResource.Id, pdfZonePath, project.Id, plan.MediaResource.MimeType, plan.MediaResource.UpdatedAt);
                            plan.MediaResource.DownloadedPath = pathPlanDownloaded;
                            if (changeParent)
                                _folderService.AddPlan(currentFolder, plan);
                        }
                    }
                    if (plan == null)
                    {
                        plan = new Plan { Name = planName, FileInfo = new FileInfo(pdfZonePath), Id = planId, Parent = currentFolder };
                        try
                        {
                            plan = Task.Run(() => _planService.CreatePlanSaveAsync(project.Id, plan, _loginService.CurrentUser.AccessToken, new FileInfo(pdfZonePath), "application/pdf")).Result;
                            string pathPlanDownloaded = _planService.CopyFromLocalToCache(plan.MediaResource.Id, pdfZonePath, project.Id, plan.MediaResource.MimeType, plan.MediaResource.UpdatedAt);
                            plan.MediaResource.DownloadedPath = pathPlanDownloaded;
                            planId = plan.Id;
                        }
                        catch (AggregateException agregateException)
                        {
                            // Only an HTTP 409 Conflict on creation is retried, and every other
                            // failure is rethrown. For the master layer the plan id is the zone
                            // id, so the zone itself gets a new id and every layer map is re-keyed
                            // before the retry. For a secondary layer only the plan id changes.
                            if (agregateException.InnerException is WebException webEx
                                && webEx.Response is HttpWebResponse httpWebResponse
                                && httpWebResponse.StatusCode == HttpStatusCode.Conflict)
                            {
                                if (layer is MasterLayer)
                                {
                                    Guid newId = Guid.NewGuid();
                                    _fc1Logger.Information(FC1LoggerForWhat.Communication, $"ZoningService/PublishZoning renumm zone {zone.Id} --> {newId}");
                                    RenumZoneIdInLayers(zone.Id, newId, zoning);
                                    zone.Id = newId;
                                    plan.Id = zone.Id;
                                    plan = Task.Run(() => _planService.CreatePlanSaveAsync(project.Id, plan, _loginService.CurrentUser.AccessToken, new FileInfo(pdfZonePath), "application/pdf")).Result;
                                    var pathPlanDownloaded = _planService.CopyFromLocalToCache(plan.MediaResource.Id, pdfZonePath, project.Id, plan.MediaResource.MimeType, plan.MediaResource.UpdatedAt);
                                    plan.MediaResource.DownloadedPath = pathPlanDownloaded;
                                    planId = plan.Id;
                                }
                                else
                                {
                                    Guid newId = Guid.NewGuid();
                                    _fc1Logger.Information(FC1LoggerForWhat.Communication, $"ZoningService/PublishZoning renumm zone plan {zone.Id} --> {newId}");
                                    plan.Id = newId;
                                    plan = Task.Run(() => _planService.CreatePlanSaveAsync(project.Id, plan, _loginService.CurrentUser.AccessToken, new FileInfo(pdfZonePath), "application/pdf")).Result;
                                    var pathPlanDownloaded = _planService.CopyFromLocalToCache(plan.MediaResource.Id, pdfZonePath, project.Id, plan.MediaResource.MimeType, plan.MediaResource.UpdatedAt);
                                    plan.MediaResource.DownloadedPath = pathPlanDownloaded;
                                    planId = plan.Id;
                                }
                            }
                            else
                                throw;
                        }

                        _folderService.AddPlan(currentFolder, plan);
                    }

                    // The final plan id, which can differ from the computed one after a retry, is
                    // stored in the layer's map for the next publish.
                    SetPlanIdFromLayer(layer, zone, planId);
                }
            }


            if (withSector)
            {
                // json
                GenerateFolderJson(zoning, database, exportPath, false, project);

                // secteur
                string pdfSectorPath = Path.Combine(exportPath, zoning.Id + ".pdf");
                if (System.IO.File.Exists(pdfSectorPath))
                {
                    Folder folderPublishResult = Task.Run(() => _folderService.AttachImageFolderSave(project.Id, folder, pdfSectorPath, "application/pdf", _loginService.CurrentUser.AccessToken)).Result;
                    folder.MediaResource = folderPublishResult.MediaResource;
                }
                string jsonSectorPath = Path.Combine(exportPath, zoning.Id + ".json");
                if (System.IO.File.Exists(jsonSectorPath))
                {
                    Folder folderPublishResult = Task.Run(() => _folderService.AttachJsonFolderSave(project.Id, folder, jsonSectorPath, _loginService.CurrentUser.AccessToken)).Result;
                    folder.ZoningJson = folderPublishResult.ZoningJson;
                }
            }
            return folder;
        }

        /// <summary>
        /// Used before a server-side publish. It gives every zone a FolderId when secondary layers
        /// exist, and stores a plan id for each zone in the layer's map.
        /// </summary>
        private void PublishZoningWithLayersComputeIds(Project project, Folder folder, Zoning zoning, Database database, Layer layer)
        {
            _fc1Logger.Information(FC1LoggerForWhat.Communication, $"ZoningService/PublishZoningWithLayersComputeIds folder={folder.Id}");
            foreach (var zone in zoning.Zones)
            {
                if (zoning.SecondaryLayers.Any())
                {
                    if (zone.FolderId is null)
                        zone.FolderId = Guid.NewGuid();
                }

                Guid planId = ComputePlanIdFromLayer(layer, zone);
                SetPlanIdFromLayer(layer, zone, planId);
            }
        }

        /// <summary>
        /// Writes the JSON and then uploads the sector PDF and JSON when those files exist. Zone
        /// plans are not touched.
        /// </summary>
        public Folder PublishZoningWithLayersOnlySector(Project project, Folder folder, Zoning zoning, string exportPath, Database database)
        {
            _fc1Logger.Information(FC1LoggerForWhat.Communication, $"ZoningService/PublishZoningWithLayersOnlySector folder={folder.Id}");
            GenerateFolderJson(zoning, database, exportPath, false, project);

            // secteur
            string pdfSectorPath = Path.Combine(exportPath, zoning.Id + ".pdf");
            if (System.IO.File.Exists(pdfSectorPath))
            {
                Folder folderPublishResult = Task.Run(() => _folderService.AttachImageFolderSave(project.Id, folder, pdfSectorPath, "application/pdf", _loginService.CurrentUser.AccessToken)).Result;
                folder.MediaResource = folderPublishResult.MediaResource;
            }
            string jsonSectorPath = Path.Combine(exportPath, zoning.Id + ".json");
            if (System.IO.File.Exists(jsonSectorPath))
            {
                Folder folderPublishResult = Task.Run(() => _folderService.AttachJsonFolderSave(project.Id, folder, jsonSectorPath, _loginService.CurrentUser.AccessToken)).Result;
                folder.ZoningJson = folderPublishResult.ZoningJson;
            }

            return folder;
        }

        /// <summary>
        /// Reconnects deleted zones to texts still in the drawing. A deleted zone whose name
        /// matches an unused ZONING text, ignoring case, and whose id is still a location of the
        /// current folder gets that text's handle and is counted. Every other deleted zone is
        /// dropped from DeletedZones. The zoning is saved into the database only when at least one
        /// zone matched.
        /// </summary>
        public int DebugIdPlan(Zoning zoning, Database database, Transaction transaction)
        {
            GetZoningTextsAndPolylines(zoning, database, transaction, out _, out List<MText> textsOut);
            int restoreZoneCount = 0;
            // Iterates over an array copy because zones are removed from DeletedZones inside the
            // loop.
            Zone[] arrDeletedZones = zoning.DeletedZones.ToArray();
            for (int i = 0; i < arrDeletedZones.Length; i++)
            {
                Zone deletedZone = arrDeletedZones[i];
                MText mText = textsOut.FirstOrDefault(t => t.Contents.Equals(deletedZone.Name, StringComparison.InvariantCultureIgnoreCase));
                if (mText != null)
                {
                    var localisation = _contextService.CurrentFolder.Locations.FirstOrDefault(p => p.Id == deletedZone.Id);
                    if (localisation != null)
                    {
                        deletedZone.TextId = mText.ObjectId.Handle.Value;
                        restoreZoneCount++;
                        continue;
                    }
                    zoning.DeletedZones.Remove(deletedZone);
                }
                else
                {
                    zoning.DeletedZones.Remove(deletedZone);
                }
            }
            if (restoreZoneCount > 0)
                Save(database, zoning);
            return restoreZoneCount;
        }

        /// <summary>
        /// Handler attached to zone texts and hatches. It acts only while events are active and
        /// only on the current folder's zoning, and it swallows every exception. An erased text
        /// deletes its zone, and a changed text renames it. An erased hatch deletes its zone.
        /// </summary>
        private void ZoneIsModified(object sender, EventArgs args)
        {
            try
            {
                if (!_isEventsActive) return;
                if (_contextService.CurrentFolder == null || _contextService.CurrentFolder.Zoning == null) return;
                // Zones are found by handle alone, so a change in another open zoning drawing is
                // not one of this folder's zones.
                if (sender is DBObject changed && changed.Database.GetRealPath() != _contextService.CurrentFolder.Zoning.DrawingFile.FullName) return;
                if (sender is MText text)
                {
                    if (text.IsModified || text.IsErased)
                    {
                        Zone zone = GetZoneFromObjectId(_contextService.CurrentFolder.Zoning, text.ObjectId);
                        if (zone == null) return;
                        string path = _contextService.CurrentFolder.Zoning.DrawingFile.FullName;
                        Document openedDrawing = _drawingService.OpenDwg(path, false);
                        if (openedDrawing == null)
                            return;
                        using (openedDrawing.LockDocument())
                        {
                            try
                            {
                                if (text.IsErased)
                                {
                                    DeleteZone(_contextService.CurrentFolder.Zoning, zone);
                                    UpdatePaletteContent?.Invoke();
                                }

                                if (text.Contents != zone.Name)
                                {
                                    // The drawing text already carries the new name, and
                                    // ignoreMtext is passed as true.
                                    RenameZone(_contextService.CurrentFolder.Zoning, zone, text.Contents, true);
                                    UpdatePaletteContent?.Invoke();
                                }
                            }
                            catch { }
                        }
                    }
                }
                else if (sender is Hatch hatch)
                {
                    if (hatch.IsErased)
                    {
                        Zone zone = GetZoneFromObjectId(_contextService.CurrentFolder.Zoning, hatch.ObjectId);
                        if (zone == null) return;

                        string path = _contextService.CurrentFolder.Zoning.DrawingFile.FullName;
                        Document openedDrawing = _drawingService.OpenDwg(path, false);
                        if (openedDrawing == null)
                            return;
                        using (openedDrawing.LockDocument())
                        {
                            try
                            {
                                // The hatch is the erased object, so ignoreWorkHatch is passed as
                                // true.
                                DeleteZone(_contextService.CurrentFolder.Zoning, zone, true);
                                UpdatePaletteContent?.Invoke();
                            }
                            catch { }
                        }
                    }
                }
            }
            catch
            {
            }
        }
        /// <summary>
        /// Uploads the zone-list PDF, named by IdList, into the "Plugin CAD zoning" document
        /// folder, creating that folder when needed. An enabled existing document is updated in
        /// place. A disabled one causes a new IdList, the PDF is renamed to match, and a new
        /// document is created. The method returns early when the PDF is missing.
        /// </summary>
        private async Task UploadZoneList(Project project, Folder folder, Zoning zoning, string exportPath)
        {
            _fc1Logger.Information(FC1LoggerForWhat.Communication, $"ZoningService/UploadZoneList folder={folder.Id}");
            string folderName = "Plugin CAD zoning";
            // The uploaded name is the folder name followed by "_Publish" and the local time of
            // publishing.
            string documName = folder.Name + string.Format("_Publish{0}.pdf", DateTime.Now.ToString("yyyy-MM-dd hh\\hmm\\mss\\s"));
            var documId = zoning.IdList;
            string pdfZonePath = Path.Combine(exportPath, $"{zoning.IdList}.pdf");
            if (!System.IO.File.Exists(pdfZonePath))
            {
                return;
            }
            FcDocument fcFolder = await _fcDocumentService.GetFolderByName(project, folderName, _loginService.CurrentUser.AccessToken);
            if (fcFolder == null)
            {
                FcDocument newFolder = new()
                {
                    Id = Guid.NewGuid(),
                    Name = folderName,
                    ParentId = null,
                    Type = FcDocumentType.Folder,
                };
                fcFolder = await _fcDocumentService.CreateDocumentSave(project, newFolder, null, "", _loginService.CurrentUser.AccessToken);
            }

            FcDocument pubDocument = await _fcDocumentService.GetById(project, documId.Value, _loginService.CurrentUser.AccessToken);
            if (pubDocument != null && pubDocument.Enabled)
            {
                pubDocument.Name = documName;
                await _fcDocumentService.ModifyDocumentSave(project, pubDocument, new FileInfo(pdfZonePath), "application/pdf", _loginService.CurrentUser.AccessToken);
            }
            else
            {
                if (pubDocument != null)
                {
                    zoning.IdList = Guid.NewGuid();
                    documId = zoning.IdList;
                    string path = Path.Combine(exportPath, $"{zoning.IdList}.pdf");
                    System.IO.File.Move(pdfZonePath, path);
                    pdfZonePath = path;
                }

                FcDocument newDocument = new FcDocument
                {
                    Id = documId,
                    Name = documName,
                    ParentId = fcFolder.Id
                };
                _ = await _fcDocumentService.CreateDocumentSave(project, newDocument, new FileInfo(pdfZonePath), "application/pdf", _loginService.CurrentUser.AccessToken);
            }
            folder.Zoning = zoning;
        }

        /// <summary>
        /// 1. Generate Pdf for each folder of the project
        /// 2. Upload to ged if needed
        /// </summary>
        /// <param name="folder">Current Folder</param>
        public async Task PublishZoneList(Project project, Folder folder, bool close, Document initialDocument, List<Plan> plans, List<Folder> folders)
        {
            _fc1Logger.Information(FC1LoggerForWhat.Communication, $"ZoningService/PublishZoneList folder={folder.Id}");
            Document drawing = OpenZoning(project, folder);
            if (folder.Zoning != null)
            {
                if (drawing != null)
                {
                    if (folder.Zoning?.DrawingFile.Exists ?? false)
                    {
                        using (drawing.LockDocument())
                        {
                            Database database = drawing.Database;
                            // The zoning is reloaded from the open database, not taken from
                            // folder.Zoning.
                            Zoning zoning = Load(database);
                            if (zoning != null)
                            {
                                var folderUpdate = folders.FirstOrDefault(e => e.Id == folder.Id);
                                folder.MediaResource = folderUpdate.MediaResource;
                                PublishZoneListFolderLocal(project, folder, zoning, database, plans);
                                Save(database, folder.Zoning);
                                await UploadZoneList(project, folder, zoning, GetExportTmpPath(project, folder));
                                // The zoning is saved again after the upload because
                                // UploadZoneList can assign a new IdList.
                                Save(database, folder.Zoning);
                            }
                        }
                        // The drawing is saved after the lock is released.
                        EditorUtils.QuickSave(drawing);
                    }
                }
                try
                {
                    // Only drawings other than the one active at the start are closed. Failures
                    // while closing are ignored.
                    if (close && drawing != null && drawing != initialDocument)
                    {
                        DrawingUtils.CloseDwg(DrawingUtils.GetRealPath(drawing.Database));
                    }
                }
                catch { }
            }
            for (int i = 0; i < folder.Locations.Count; i++)
            {
                if (folder.Locations[i] is Folder subFolder)
                {
                    await PublishZoneList(project, subFolder, true, initialDocument, plans, folders);
                }
            }
        }

        /// <summary>
        /// Makes layer "0" current and ensures it is on and plottable before the zone-list layout
        /// is plotted. Failures while changing the layer record are ignored.
        /// </summary>
        private void PublishZoneListFolderLocalInitLayr(Database database, Transaction transaction)
        {
            LayerTable layerTable = (LayerTable)transaction.GetObject(database.LayerTableId, OpenMode.ForRead);
            database.Clayer = layerTable["0"];
            try
            {
                var layer = (LayerTableRecord)transaction.GetObject(database.Clayer, OpenMode.ForRead);
                layer.UpgradeOpen();
                layer.IsPlottable = true;
                layer.IsOff = false;
                layer.DowngradeOpen();
            }
            catch (Exception) { }
        }
        /// <summary>
        /// Generates the zone-list layout and plots it into the export folder, then aborts the
        /// transaction so the layout is discarded. A missing IdList is created first because it
        /// names the plotted PDF.
        /// </summary>
        private void PublishZoneListFolderLocal(Project project, Folder folder, Zoning zoning, Database database, List<Plan> plans)
        {
            _fc1Logger.Information(FC1LoggerForWhat.Communication, $"ZoningService/PublishZoneListFolderLocal folder={folder.Id}");
            string exportPath = GetExportTmpPath(project, folder);
            System.IO.Directory.CreateDirectory(exportPath);

            using (Transaction transaction = database.TransactionManager.StartTransaction())
            {
                PublishZoneListFolderLocalInitLayr(database, transaction);
                IExport export = new DefaultExport(database, transaction, zoning);
                ObjectId zoneListLayoutObjectId = _sectorService.GenerateZoneListLayout(project, zoning, database, transaction, exportPath, folder, plans);
                if (!zoning.IdList.HasValue)
                    zoning.IdList = Guid.NewGuid();
                _plotService.Run(zoning, export, exportPath, zoneListLayoutObjectId);
                folder.Zoning = zoning;
                transaction.Abort();
            }
        }

        /// <summary>
        /// Checks that the folder media and each zone's plan media can be downloaded into the
        /// project cache. It returns false when the folder media is missing or any zone lacks a
        /// plan, media or downloaded file. When no zoning drawing exists locally it returns true
        /// after fetching only the folder media.
        /// </summary>
        public async Task<bool> PublishZoneListFolderLocalVerify(Project project, Folder folder, List<Plan> plans)
        {
            MediaResource folderMedia = folder.MediaResource;
            if (folderMedia == null) return false;
            await _mediaService.GetImage(folderMedia, _loginService.CurrentUser.AccessToken, overwriteOnlyIfNewest: true, subPath: project.Id);
            Zoning zoningWithoutOpen = LoadWithoutOpen(project, folder);
            if (zoningWithoutOpen == null) return true;
            foreach (Zone zone in zoningWithoutOpen.Zones)
            {
                Plan plan = plans.FirstOrDefault(e => e.Id == zone.Id);
                if (plan == null) return false;
                MediaResource media = plan.MediaResource;
                if (media == null) return false;
                await _mediaService.GetImage(media, _loginService.CurrentUser.AccessToken, overwriteOnlyIfNewest: true, subPath: project.Id);
                if (!System.IO.File.Exists(media.DownloadedPath)) return false;
            }
            return true;
        }


        #endregion

        #region SmartZoning

        /// <summary>
        /// Builds zones from detected instances. Each contour is drawn as a polyline inside the
        /// frame from GetBoundingPoints, labelled with a text at its centroid, and added through
        /// AddZone. Everything is committed in one transaction.
        /// </summary>
        public void GenerateFromPrediction(Database database, Zoning zoning, PredictionDto prediction, Matrix3d matDcsToWcs)
        {
            _fc1Logger.Information(FC1LoggerForWhat.Communication, $"ZoningService/GenerateFromPrediction zoning={zoning.Id}");
            using Transaction transaction = database.TransactionManager.StartTransaction();
            _ = LayerUtils.CreateLayer(database, transaction, "XREF", false, true);
            _ = LayerUtils.CreateLayer(database, transaction, "ZONING", false);
            GetBoundingPoints(database, out Point3d first, out Point3d second, matDcsToWcs);
            foreach (DetectedInstanceDto detectedInstance in prediction.DetectedInstances)
            {
                Polyline polyline = _drawingService.DrawPolyline(database, transaction, detectedInstance.Contour, first, second, matDcsToWcs);
                MText text = DrawText(database, transaction, detectedInstance, polyline);
                AddZone(zoning, database, transaction, text, polyline, new List<Entity>());
            }
            transaction.Commit();
        }

        /// <summary>
        /// The name comes from the instance's class label and is made unique by AutoIncrementText.
        /// The active text style's size is set to 0.012 times the drawing's extents height; for
        /// example, a height of 500 gives 6. That change is kept in the style itself when the
        /// transaction commits.
        /// </summary>
        private static MText DrawText(Database database, Transaction transaction, DetectedInstanceDto detectedInstance, Polyline polyline)
        {
            _fc1Logger.Information(FC1LoggerForWhat.Communication, $"ZoningService/DrawText");
            string zoneName = detectedInstance.ClassLabel;
            AutoIncrementText autoIncText = new(database, transaction, zoneName);
            double spaceHeight = database.Extmax.Y - database.Extmin.Y;
            double desiredTextHeight = 0.012;
            TextStyleTableRecord activeTextStyleTableRecord = (TextStyleTableRecord)transaction.GetObject(database.Textstyle, OpenMode.ForWrite);
            activeTextStyleTableRecord.TextSize = desiredTextHeight * spaceHeight;
            double textHeight = activeTextStyleTableRecord.TextSize;
            MText text = new()
            {
                Location = polyline.Centroid(),
                Rotation = 0,
                Attachment = AttachmentPoint.MiddleCenter,
                Layer = "ZONING",
                Contents = autoIncText.GetNextText()
            };
            if (textHeight > 0)
                text.TextHeight = textHeight;
            ((BlockTableRecord)transaction.GetObject(SymbolUtilityServices.GetBlockModelSpaceId(database), OpenMode.ForWrite)).AppendEntity(text);
            transaction.AddNewlyCreatedDBObject(text, true);
            return text;
        }

        /// <summary>
        /// Returns the top-left and bottom-right corners of a frame around the drawing extents, in
        /// the coordinates given by the inverse of matDcsToWcs. A frame wider than ratio times its
        /// height gets its height raised to width divided by ratio. Both sides are then divided by
        /// 0.9. Example: width 200 and height 100 become height about 172.3, then about 222.2 by
        /// 191.5 around the same center.
        /// </summary>
        private static void GetBoundingPoints(Database database, out Point3d first, out Point3d second, Matrix3d matDcsToWcs)
        {
            double ratio = 1.1606436954197097d;
            Point3d max = database.Extmax;
            Point3d min = database.Extmin;
            Extents3d extent3d = new();
            extent3d.Set(min, max);
            extent3d.TransformBy(matDcsToWcs.Inverse());
            Point2d center = new((extent3d.MaxPoint.X + extent3d.MinPoint.X) * 0.5, (extent3d.MaxPoint.Y + extent3d.MinPoint.Y) * 0.5);
            double width = extent3d.MaxPoint.X - extent3d.MinPoint.X;
            double height = extent3d.MaxPoint.Y - extent3d.MinPoint.Y;

            if (width > height * ratio)
            {
                height = width / ratio;
            }

            height /= 0.9d;
            width /= 0.9d;

            double bottom = center.Y - height / 2;
            double top = center.Y + height / 2;

            double left = center.X - width / 2;
            double right = center.X + width / 2;

            first = new Point3d(left, top, 0);
            second = new Point3d(right, bottom, 0);
        }

        #endregion

        /// <summary>
        /// Copies folders, folder media, zoning zips and plans into the new project. All folders
        /// land under the new root. Each upload ends before the next starts and before the temp folder
        /// is deleted.
        /// </summary>
        public void MigrateTo(string oldProjectId, string newProjectId)
        {
            _fc1Logger.Information(FC1LoggerForWhat.Communication, $"ZoningService/MigrateTo {oldProjectId}->{newProjectId}");
            var token = _loginService.CurrentUser.AccessToken;
            var oldProject = _projectService.GetProject(oldProjectId);
            var newProject = _projectService.GetProject(newProjectId);
            var migratePath = Path.Combine(_projectService.GetCachePath(oldProject), "Migrate");
            if (!Directory.Exists(migratePath))
                Directory.CreateDirectory(migratePath);
            var allFolders = _projectService.GetProjectFolders(oldProjectId, token);
            var allPlans = _projectService.GetProjectPlans(oldProjectId, token);
            // Pairs each old folder id with its new folder, so the plans below can find their new
            // parent.
            List<Tuple<Guid, Folder>> migrateFolders = new();

            foreach (var oldFolder in allFolders)
            {
                var newFolder = _folderService.CreateFolder(newProject, newProject.Root, oldFolder.Name);
                migrateFolders.Add(new Tuple<Guid, Folder>(oldFolder.Id, newFolder));
                if (oldFolder.MediaResource != null)
                {
                    string folderMediaPath = Path.Combine(migratePath, Guid.NewGuid().ToString());
                    Task.Run(() => _mediaService.GetImage(oldFolder.MediaResource, token, fileName: folderMediaPath)).GetAwaiter().GetResult();
                    Task.Run(() => _folderService.AttachImageFolderSave(newProjectId, newFolder, folderMediaPath, oldFolder.MediaResource.MimeType, token)).GetAwaiter().GetResult();
                }
                if (oldFolder.ZoningMedia != null)
                {
                    string zoningZipPath = Path.Combine(migratePath, Guid.NewGuid().ToString());
                    Task.Run(() => _mediaService.GetImage(oldFolder.ZoningMedia, token, fileName: zoningZipPath)).GetAwaiter().GetResult();
                    AttachZoningFolderSave(newProject, newFolder, zoningZipPath);
                }
            }
            // Plans are recreated in their Order sequence. A plan with an empty ParentId goes to
            // the new root, and any other plan goes to the folder mapped from its old parent.
            foreach (var oldPlan in allPlans.OrderBy(p => p.Order))
            {
                if (oldPlan.MediaResource != null)
                {
                    var planFolder = Path.Combine(migratePath, Guid.NewGuid().ToString());
                    if (!Directory.Exists(planFolder))
                        Directory.CreateDirectory(planFolder);
                    string planMediaPath = Path.Combine(planFolder, Path.GetFileNameWithoutExtension(oldPlan.Name));
                    Task.Run(() => _mediaService.GetImage(oldPlan.MediaResource, token, fileName: planMediaPath)).GetAwaiter().GetResult();
                    FileInfo file = new FileInfo(planMediaPath);
                    var newParent = oldPlan.ParentId.Equals(Guid.Empty) ? newProject.Root : migrateFolders.FirstOrDefault(x => x.Item1.Equals(oldPlan.ParentId))?.Item2;
                    Task.Run(() => _planService.CreatePlanAsync(newProject, newParent, file, oldPlan.MediaResource.MimeType)).GetAwaiter().GetResult();
                }
            }
            // All downloaded files are deleted together once every upload has finished.
            Directory.Delete(migratePath, true);
            MessageBox.Show("Migration Done");
        }

        /// <summary>
        /// Sets the zoning id to the folder id and gives every zone a new id. When a plan in the
        /// folder has the zone's name, the zone takes the first such plan's id instead. The result
        /// is serialized into the database.
        /// </summary>
        public void FixId(Folder folder, Zoning zoning, Database database, Transaction transaction)
        {
            _fc1Logger.Information(FC1LoggerForWhat.Communication, $"ZoningService/FixId zoning={zoning.Id}");
            zoning.Id = folder.Id.ToString();
            foreach (Zone zone in zoning.Zones)
            {
                zone.Id = Guid.NewGuid();
                if (folder.Locations.FirstOrDefault(location => location is Plan && location.Name == zone.Name) is Plan plan)
                    zone.Id = plan.Id;
            }
            Save(database, zoning);
        }

        /// <summary>
        /// Walks every subfolder recursively. Each subfolder with zoning media gets any older
        /// zoning drawing renamed to its expected name.
        /// </summary>
        public void FixFoldersZoningFileNames(Project project, Folder folder)
        {
            foreach (Localisation localisation in folder.Locations)
            {
                if (localisation is Folder subFolder)
                {
                    if (subFolder.ZoningMedia != null)
                        SearchAndFixOlderZoningFile(project, subFolder);
                    FixFoldersZoningFileNames(project, subFolder);
                }
            }
        }
    }
}
