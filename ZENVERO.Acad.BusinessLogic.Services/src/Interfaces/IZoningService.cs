/*
 * Declares the operations on a folder's zoning: a drawing in which each zone pairs a text with a
 * boundary polyline, together with the export, publish, load and save steps built around it. In
 * ZoningService, members that take a Transaction never commit or abort it, so the caller decides
 * whether their drawing changes are kept.
 */
using System;
using System.Collections.Generic;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using ZENVERO.Models.Dtos.Smartzoning;
using ZENVERO.Models.Models;
namespace ZENVERO.Acad.BusinessLogic.Services.Interfaces
{

    public interface IZoningService
    {
        /// <summary>
        /// Adds one zone inside the caller's transaction, rebuilds the sector from all zones,
        /// re-sorts the zones and writes the zoning data into the database; the caller must commit.
        /// </summary>
        void AddZone(Zoning zoning, Database database, Transaction transaction, MText text, Polyline polyline, List<Entity> islandPolylines);
        void AddZoningFile(Project project, Folder folder, string template = null);
        void AutoZoning(Zoning zoning, Database database, Transaction transaction);
        /// <summary>
        /// When ignoreWorkHatch is true, it is passed on to the zone service. The event handler
        /// sets it when the zone's hatch is the object that was erased.
        /// </summary>
        void DeleteZone(Zoning zoning, Zone zone, bool ignoreWorkHatch = false);
        void DisableEvents();
        void EnableEvents();
        int DebugIdPlan(Zoning zoning, Database database, Transaction transaction);
        string ExtractNameFromPlanName(string planName, Zoning zoning);
        /// <summary>
        /// Passing null for filter exports every zone; otherwise only zones whose Id matches an
        /// entry in filter are exported. When erasePrevious is true, the export folder is deleted
        /// and recreated first.
        /// </summary>
        void Export(Zoning zoning, Database database, string exportPath, List<Zone> filter = null, bool erasePrevious = true, bool isRawExport = false, bool drawHatches = true, bool pwithSector = true);
        /// <summary>
        /// A negative nbzoneBegin exports every zone. Otherwise only zones whose list index lies in
        /// nbzoneBegin..nbZoneEnd, inclusive, are exported.
        /// </summary>
        void ExportSub(Zoning zoning, Database database, string exportPath, List<Zone> filter, bool withSector, int nbzoneBegin, int nbZoneEnd, bool isRawExport = false, bool drawHatches = true);
        void ExportSectorOnlySub(Zoning zoning, Database database, string exportPath, List<Zone> filter, bool isRawExport = false, bool drawHatches = true);
        Folder CreatePartitioning(Project project, Plan plan);
        string ComputePlanName(Layer layer, Zone zone, bool hasLayers);
        Guid ComputePlanIdFromLayer(Layer layer, Zone zone);
        void FixFoldersZoningFileNames(Project project, Folder folder);
        void FixId(Folder folder, Zoning zoning, Database database, Transaction transaction);
        void GenerateFolderJson(Zoning zoning, Database database, string exportPath, bool pdfHasHatches, Project project = null);
        void GenerateFromPrediction(Database database, Zoning zoning, PredictionDto prediction, Matrix3d matDcsToWcs);
        Zone GetZoneByFolderId(Zoning zoning, Guid folderId);
        string GetDrawingFilePath(Project project, Folder folder);
        void UpdateZoningFilePath(Project project, Folder folder);
        string GetExportTmpPath(Project project, Folder folder);
        void GetZoningTextsAndPolylines(Zoning zoning, Database database, Transaction transaction, out List<Polyline> polylines, out List<MText> texts);
        void InitializeEvents(Database database, Transaction transaction, Zoning zoning);
        void RemoveEvents(Database database, Transaction transaction, Zoning zoning);
        void InvalidateZone(Zoning zoning, Zone zone);
        bool IsObjectInLocalisation(Zoning zoning, Database database, ObjectId objectId);
        /// <summary>
        /// Compares only the zones' stored text handles and does no database lookup.
        /// </summary>
        bool IsObjectInLocalisation(Zoning zoning, long textId);
        bool IsZoningDrawingFile(Database database);
        Zone GetZoneFromObjectId(Zoning zoning, ObjectId objectId);
        Document OpenZoning(Project project, Folder folder);
        Folder PublishFolder(Project project, Folder folder, bool close, List<string> initialDocuments);
        Folder PublishFolderZones(Project project, Folder folder);
        System.Threading.Tasks.Task PublishZoneList(Project project, Folder folder, bool close, Document initialDocument, List<Plan> plans, List<Folder> folders);
        System.Threading.Tasks.Task<bool> PublishZoneListFolderLocalVerify(Project project, Folder folder, List<Plan> plans);
        Folder PublishZoningWithLayersOnlySector(Project project, Folder folder, Zoning zoning, string exportPath, Database database);
        void RenameZone(Zoning zoning, Zone zone, string newName, bool ignoreMtext = false);
        /// <summary>
        /// Loads the zoning from the drawing at filePath, whether that drawing is open or not,
        /// resets it and writes the file back.
        /// </summary>
        void ResetZonsing(string filePath);
        void ResetZoning(Zoning zoning, Database database, Transaction transaction);
        /// <summary>
        /// Only serializes the zoning into the given database, so the file on disk changes when
        /// that database is later saved.
        /// </summary>
        void Save(Database database, Zoning zoning);
        /// <summary>
        /// Finds the open document for the zoning's drawing, or reads the file into a side database
        /// and saves the file afterwards.
        /// </summary>
        void Save(Zoning zoning);
        void SetZonesColorFromObjectId(Zoning zoning, Database database, IEnumerable<ObjectId> objectIds, string color);
        Zoning SortZonesByName(Zoning zoning);
        Folder ZoningSave(Project project, Folder folder);
        Zoning Load(Database database);
        Zoning LoadWithoutOpen(Project project, Folder folder);
        Zone GetZoneFromClone(Zoning zoning, Zone clone);
        Zone GetZoneFromId(Zoning zoning, Guid id);
        void MigrateTo(string oldProjectId, string newProjectId);
        /// <summary>
        /// Invoked after a drawing edit deletes or renames a zone, so a view can refresh. It may be
        /// left null.
        /// </summary>
        Func<bool> UpdatePaletteContent { get; set; }
    }
}
