/*
 * Imports a set of drawings into the current project. For each drawing found in the subfolders of
 * a fixed worksheets folder, it creates project folders, registers a zoning file, and copies the
 * drawing's reference and zoning entities into that folder's blueprint drawing. Import drives the
 * sequence for each file: make the source xrefs absolute, select entities, capture the source UCS
 * and view twist, clone into the blueprint and reapply that UCS and twist there, save, reopen the
 * zoning to resolve blueprint references, save again, and discard the source. The project and
 * parent folder are read from the context service once, at the start.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using ZENVERO.Acad.BusinessLogic.Services.Interfaces;
using ZENVERO.BusinessLogic.Services.Interfaces;
using ZENVERO.Models.Models;
using System.IO;

namespace ZENVERO.Acad.BusinessLogic.Services
{
  public class ImportClassiqService : IImportClassiqService
  {
    private readonly IZoningService _zoningService;
    private readonly IFolderService _folderService;
    private readonly IContextService _contextService;
    private readonly ILayerService _layerService;
    private readonly IExternalReferenceService _externalReferenceService; 
    private readonly IDrawingService _drawingService; 

    public ImportClassiqService(IZoningService zoningService, 
      IFolderService folderService, 
      IContextService contextService, 
      ILayerService layerService,
      IExternalReferenceService externalReferenceService,
      IDrawingService drawingService)
    {
      _zoningService = zoningService;
      _folderService = folderService;
      _contextService = contextService;
      _layerService = layerService;
      _externalReferenceService = externalReferenceService;
      _drawingService = drawingService;
    }

    public void Import(string classiqFolder)
    {
      Project project = _contextService.Project;
      Folder currentFolder = _contextService.CurrentFolder;
      string worksheets_folder = Path.Combine(classiqFolder, "BELNOVIK Worksheets");
      // Holds only subfolders that directly contain at least one drawing; a missing worksheets
      // folder yields an empty list and nothing is imported.
      var sub_folders = GetFolders(worksheets_folder);
      // With two or more subfolders, each file gets a folder named after itself under the current
      // folder, reused if present, with a new child named after its subfolder; with one, the
      // file's folder goes straight under the current folder.
      var hasSeveralSubFolders = sub_folders.Count > 1;
      foreach (string sub_folder in sub_folders)
      {
        var files = GetFiles(sub_folder);
        foreach (string file in files)
        {
          string folder_name = Path.GetFileNameWithoutExtension(file);
          Folder folder = null;
          if (hasSeveralSubFolders)
          {
            // création sous dossier
            Folder sub_folder_db = CheckFolderExist(folder_name, currentFolder);
            if (sub_folder_db is null)
            {
              sub_folder_db = _folderService.CreateFolder(project, currentFolder, folder_name);
            }
            string folder_sub_name = Path.GetFileNameWithoutExtension(sub_folder);
            // For example a subfolder named "#2 Ground floor" becomes "Ground floor".
            folder_sub_name = RemovePrefixFromName(folder_sub_name);
            folder = _folderService.CreateFolder(project, sub_folder_db, folder_sub_name);
          }
          else
          {
            folder = _folderService.CreateFolder(project, currentFolder, folder_name);
          }
          _zoningService.AddZoningFile(project, folder);
          // The source drawing stays open for the rest of this iteration so its editor can be
          // queried and its objects cloned; it is closed without saving at the end.
          var doc = _drawingService.OpenDwg(file, true);
          var database = doc.Database;
          using (doc.LockDocument())
          {
            using (Transaction transaction = database.TransactionManager.StartTransaction())
            {
              // Xref paths in the source are made absolute against the subfolder before anything
              // is cloned out of it.
              _externalReferenceService.AbsoluteXRefs(database, transaction, sub_folder);
              transaction.Commit();
            }
          }
          var ed = doc.Editor;
          // Matches any entity on layer XREF, or any lightweight polyline or multiline text on
          // layer ZONING; the operator pairs group the tests as XREF OR (type AND ZONING).
          TypedValue[] templist = new TypedValue[7] { new TypedValue((int)DxfCode.Operator, "<OR"), new TypedValue((int)DxfCode.LayerName, "XREF"), new TypedValue((int)DxfCode.Operator, "<AND"), new TypedValue((int)DxfCode.Start, "LWPOLYLINE,MTEXT"), new TypedValue((int)DxfCode.LayerName, "ZONING"), new TypedValue((int)DxfCode.Operator, "AND>"), new TypedValue((int)DxfCode.Operator, "OR>") };
          var selection = ed.SelectAll(new Autodesk.AutoCAD.EditorInput.SelectionFilter(templist));
          var ucs = ed.CurrentUserCoordinateSystem;
          double viewTwist = 0.0;
          using (Autodesk.AutoCAD.DatabaseServices.ViewTableRecord view = ed.GetCurrentView())
          {
            viewTwist = view.ViewTwist;
          }
          _layerService.SetMasterPlan(project, folder, new List<FileInfo>());
          var blueprintFile = _zoningService.GetDrawingFilePath(project, folder);
          var currentDoc = _drawingService.OpenDwg(blueprintFile, true);
          var ids = new ObjectIdCollection();
          // A failed or empty selection has a null value and adds no ids.
          foreach (var id in selection.Value?.GetObjectIds() ?? new ObjectId[0])
          {
            ids.Add(id);
          }
          using (currentDoc.LockDocument())
          {
            var currDatabase = currentDoc.Database;
            using (Transaction transaction = currDatabase.TransactionManager.StartTransaction())
            {
              BlockTable blockTable = (BlockTable)transaction.GetObject(currDatabase.BlockTableId, OpenMode.ForRead);
              BlockTableRecord blockTableRecord = (BlockTableRecord)transaction.GetObject(blockTable[BlockTableRecord.ModelSpace], OpenMode.ForRead);

              IdMapping idMapping = new IdMapping();
              // Clones the selected ids from the source database into the blueprint's model space;
              // with DuplicateRecordCloning.Ignore, records such as layers that already exist in
              // the blueprint keep their blueprint definitions.
              database.WblockCloneObjects(ids, blockTableRecord.ObjectId, idMapping, DuplicateRecordCloning.Ignore, false);
              transaction.Commit();
            }
            SetUcsAndViewTwist(currentDoc.Editor, ucs, viewTwist);
          }
          // The zoning is saved and the blueprint closed, then the zoning drawing is reopened so
          // blueprint references can be resolved against the master layer, and it is saved and
          // closed again under the blueprint path.
          _zoningService.Save(folder.Zoning);
          currentDoc.CloseAndSave(blueprintFile);
          currentDoc = _zoningService.OpenZoning(project, folder);
          using (currentDoc.LockDocument())
          {
            _externalReferenceService.ResolveBlueprintReferences(project, folder, currentDoc.Database, folder.Zoning.MasterLayer);
          }
          _zoningService.Save(folder.Zoning);
          currentDoc.CloseAndSave(blueprintFile);
          doc.CloseAndDiscard();
        }
      }
    }

    /// <summary>
    /// Sets the editor's UCS, then writes the twist into the fetched view record and pushes it back
    /// with SetCurrentView.
    /// </summary>
    public void SetUcsAndViewTwist(Autodesk.AutoCAD.EditorInput.Editor ed, Autodesk.AutoCAD.Geometry.Matrix3d ucs, double angle)
    {
      ed.CurrentUserCoordinateSystem = ucs;
      using (Autodesk.AutoCAD.DatabaseServices.ViewTableRecord view = ed.GetCurrentView())
      {
        view.ViewTwist = angle;
        ed.SetCurrentView(view);
      }
    }

    private string RemovePrefixFromName(string name)
    {
      // Drops everything up to and including the first space when the name starts with '#'; a '#'
      // name without a space gives IndexOf -1, so Substring(0) returns it unchanged.
      if (name.StartsWith("#"))
        return name.Substring(name.IndexOf(" ") + 1);
      else
        return name;
    }

    private Folder CheckFolderExist(string folderName, Folder parent)
    {
      // Looks only at direct children of the parent, by exact name, and returns the first matching
      // folder or null.
      var folders = parent.Locations.Where(f => f.Name == folderName & f is Folder);
      if (folders is null || folders.Any() == false)
      {
        return null;
      }
      return (Folder)folders.First();
    }

    private List<string> GetFiles(string classiqFolder)
    {
      return Directory.GetFiles(classiqFolder, "*.dwg").ToList();
    }

    private List<string> GetFolders(string classiqFolder)
    {
      var folders = new List<string>();
      if (Directory.Exists(classiqFolder))
      {
        var subfolders = Directory.GetDirectories(classiqFolder);
        foreach (var subfolder in subfolders)
        {
          var files = Directory.GetFiles(subfolder, "*.dwg");
          if (files is not null && files.Length > 0)
          {
            folders.Add(subfolder);
          }
        }
      }
      return folders;
    }
  }
}
