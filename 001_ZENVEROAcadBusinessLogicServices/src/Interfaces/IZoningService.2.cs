using Autodesk.AutoCAD.DatabaseServices;
using ZENVERO.Models.Models;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Geometry;
using System.Collections.Generic;
using System.Threading.Tasks;
using ZENVERO.Models.Dtos.Smartzoning;
using System;

namespace ZENVERO.Acad.BusinessLogic.Services.Interfaces
{
    public interface IZoningService
    {
        /// <summary>
        /// The transaction is supplied by the caller, so the caller decides when it is committed.
        /// </summary>
        void AddZone(Zoning zoning, Database database, Transaction transaction, MText text, Polyline polyline, List<Entity> islandPolylines);
        void AutoZoning(Models.Models.Zoning zoning, Database database, Transaction transaction);
        /// <summary>
        /// This overload takes the drawing database explicitly. The overload below gets only the
        /// zoning, so it has no database argument to write to.
        /// </summary>
        void Save(Database database, Zoning zoning);
        void Save(Zoning zoning);
        Zoning Load(Database database);
        void AddZoningFile(Project project, Folder folder, string template = null);
        bool IsObjectInLocalisation(Zoning zoning, Database database, ObjectId objectId);
        /// <summary>
        /// This overload identifies the object by a numeric text id instead of an ObjectId, so it
        /// can be called without an open database.
        /// </summary>
        bool IsObjectInLocalisation(Zoning zoning, long textId);
        void ResetZoning(Zoning zoning, Database database, Transaction transaction);
        void ResetZonsing(string drawingFileFullName);
        void SetZonesColorFromObjectId(Zoning zoning, Database database, IEnumerable<ObjectId> objectIds, string color);
        string GetDrawingFilePath(Project project, Folder folder);
        void UpdateZoningFilePath(Project project, Folder folder);
        bool IsZoningDrawingFile(Database database);
        /// <summary>
        /// Both lists are returned through out parameters, so implementers must assign them on
        /// every path, including when the drawing holds no zones.
        /// </summary>
        void GetZoningTextsAndPolylines(Zoning zoning, Database database, Transaction transaction, out List<Polyline> polylines, out List<MText> texts);
        /// <summary>
        /// Optional arguments default to the full export: the previous output is erased, hatches
        /// are drawn, sector content is included, and a null filter means no zone list is passed.
        /// </summary>
        void Export(Zoning zoning, Database database, string exportPath, List<Zone> filter = null, bool erasePrevious = true, bool isRawExport = false, bool drawHatches = true, bool withSector = true);
        void RenameZone(Zoning zoning, Zone zone, string newName, bool ignoreMtext = false);
        void DeleteZone(Zoning zoning, Zone zone, bool ignoreWorkHatch = false);
        Zone GetZoneFromClone(Zoning zoning, Zone clone);
        Folder PublishFolder(Project project, Folder folder, bool close, List<string> initialDocuments);
        Document OpenZoning(Project project, Folder folder);
        Folder CreatePartitioning(Project project, Plan currentPlan);
        Folder ZoningSave(Project project, Folder folder);
        Zone GetZoneFromObjectId(Zoning zoning, ObjectId objectId);
        void InitializeEvents(Database database, Transaction transaction, Zoning zoning);
        void RemoveEvents(Database database, Transaction transaction, Zoning zoning);
        void InvalidateZone(Zoning zoning, Zone zone);
        Zone GetZoneFromId(Zoning zoning, Guid id);
        Zoning LoadWithoutOpen(Project project, Folder folder);
        void EnableEvents();
        void DisableEvents();
        /// <summary>
        /// This is set-only, so implementers can invoke the callback but callers cannot read it
        /// back. A caller that needs it later must keep its own reference.
        /// </summary>
        Func<bool> UpdatePaletteContent { set; }

        /// <summary>
        /// This returns a Task, so callers must await it before relying on the published list.
        /// </summary>
        Task PublishZoneList(Project project, Folder folder, bool close, Document initialDocument, List<Plan> plans, List<Folder> folders);
        Task<bool> PublishZoneListFolderLocalVerify(Project project, Folder folder, List<Plan> plans);
        Zoning SortZonesByName(Zoning zoning);
        void GenerateFolderJson(Zoning zoning, Database database, string exportPath, bool pdfHasHatches, Project project = null);
        void GenerateFromPrediction(Database database, Zoning zoning, PredictionDto prediction, Matrix3d matDcsToWcs);
        void MigrateTo(string oldProjectId, string newProjectId);
        void FixId(Folder folder, Zoning zoning, Database database, Transaction transaction);
        void FixFoldersZoningFileNames(Project project, Folder folder);
        Guid ComputePlanIdFromLayer(Layer layer, Zone zone);
        string ComputePlanName(Layer layer, Zone zone, bool hasLayers);
        /// <summary>
        /// Unlike Export, the filter here has no default and must always be supplied.
        /// </summary>
        void ExportSectorOnlySub(Zoning zoning, Database database, string exportPath, List<Zone> filter, bool isRawExport = false, bool drawHatches = true);
        Folder PublishZoningWithLayersOnlySector(Project project, Folder folder, Zoning zoning, string exportPath, Database database);
        int DebugIdPlan(Zoning zoning, Database database, Transaction transaction);
        string ExtractNameFromPlanName(string planName, Zoning zoning);
        Zone GetZoneByFolderId(Zoning zoning, Guid folderId);
        Folder PublishFolderZones(Project project, Folder folder);
    }
}
