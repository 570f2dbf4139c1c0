/*
 * Drawing-level file work: creating and opening DWG files, attaching, detaching, reloading and
 * relinking external references, and placing or erasing plan items for the domain models Plan,
 * Project, Folder, Zoning and Observation. Most members take file paths or domain models rather
 * than a transaction. DrawPolyline is the exception: it needs the caller's database, an open
 * transaction and a display-to-world matrix, so it can only be called while that transaction is
 * open.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using ZENVERO.Models.Models;

namespace ZENVERO.Acad.BusinessLogic.Services.Interfaces;

public interface IDrawingService
{
    Document CreateDwg(string filePath, string templatePath);
    /// <summary>
    /// The last parameter is optional and false by default, so callers passing only the first six
    /// arguments get that default.
    /// </summary>
    void AttachXRef(
        Document document,
        string xrefPath,
        Point3d insertionPoint,
        double scale,
        double rotation,
        string layer,
        bool cleanBefore = false
    );
    void CopyAndChangeXrefs(string originalPpath, string newName);
    void DeleteFileAndXRef(string originalPath);
    void DwgInViewer(string tmpPath, string xrefPath);
    void DeleteDrawing(string filePath);
    void AttachNewXrefs(string dwwPath, IEnumerable<string> FileList);
    void LoadXRefs(Folder folder);
    void DetachXRefs(Folder folder, Layer layer, IEnumerable<string>? fileList = null);
    void CloseFileAndXRef(string originalPath);
    bool CanDwgBeOpened(string filename);
    void ChangeXRefToRelative(Folder folder);
    void DisplayItems(Plan plan, string dwgPath, Project project);
    void EraseItems(Plan plan, string dwgPath);
    void SendXrefsToBack(Zoning zoning);
    Polyline DrawPolyline(Database database, Transaction transaction, double[][] detectedInstanceContour, Point3d upperLeft, Point3d bottomRight, Matrix3d matDcsToWcs);
    bool IsCommandInProgress();

    void ReloadAllNewXrefsPath(Database database, Folder folder);

    void DisplayItemsByModules(Plan plan, string dwgPath, Project project);
    void ChangeItemLayer(Observation observation);

    List<double> ChangeItemPosition(Observation observation);
    Document OpenDwg(string dwgPath, bool canRecovery = false);
}
