/*
 * External references and attached underlays in a database: attaching DWG, PDF, PNG and QR-code
 * content, listing reference paths, loading, unloading, detaching and reloading references,
 * rewriting their paths between relative and absolute forms, and aligning, zooming and copying
 * data between them. Some members take only a Database. Others also take the caller's Transaction,
 * and so must run while that transaction is open.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using ZENVERO.Models.Models;

namespace ZENVERO.Acad.BusinessLogic.Services.Interfaces;

public interface IExternalReferenceService
{
    /// <summary>
    /// Align receives the ids of the objects concerned, a source pair of points and a target pair
    /// of points.
    /// </summary>
    void Align(
        Database database,
        List<ObjectId> ids,
        Point3d xrefStart,
        Point3d xrefEnd,
        Point3d newStart,
        Point3d newEnd
    );

    void EasyAttach(
        Database database,
        string[] fileNames
    );

    /// <summary>
    /// AttachPdf and AttachPng take the placement values x, y and maxY by ref. A caller attaching
    /// several files in a row can pass the same variables to each call and see the values left by
    /// the previous one.
    /// </summary>
    int AttachPdf(
        Database database,
        Transaction transaction,
        string fileName,
        DBDictionary pdfDict,
        ref double maxY,
        ref double x,
        ref double y,
        BlockTableRecord btr,
        Matrix3d ucs,
        double rotation,
        double height,
        int nbPdfs,
        string layer = null
    );

    /// <summary>
    /// The parameter order differs from AttachPdf: here x comes before btr, then y and maxY, while
    /// AttachPdf takes maxY, x, y. Positional arguments cannot be copied between the two calls, and
    /// this overload has no pdfDict or height.
    /// </summary>
    int AttachPng(
        Database database,
        Transaction transaction,
        string fileName,
        ref double x,
        BlockTableRecord btr,
        ref double y,
        ref double maxY,
        Matrix3d ucs,
        double rotation,
        int nbPdfs,
        string layer = null
    );

    void AttachDwg(
        Database database,
        Transaction transaction,
        string xrefPath,
        Point3d insertionPoint,
        double scale,
        double rotation,
        string layer
    );

    /// <summary>
    /// onlyResolved is optional and false by default here, in GetDwgXrefsPath and in GeXrefsPath.
    /// </summary>
    void ReloadXrefs(Database database, Transaction transaction, bool onlyResolved = false);
    /// <summary>
    /// The path getters return a string-keyed Dictionary, so each key appears at most once in a
    /// result.
    /// </summary>
    Dictionary<string, string> GetDwgXrefsPath(Database database, bool onlyResolved = false);
    Dictionary<string, string> GetPdfXrefsPath(Database database);
    Dictionary<string, string> GetImgXrefsPath(Database database);
    void CopyAndChangeXref(Database database, string newFolder, string oldFolder);
    void UnloadXRefs(Database database, Transaction transaction);
    void LoadXRefs(Database database, Transaction transaction, IEnumerable<string> fileList);
    /// <summary>
    /// There are two DetachXRefs overloads. This one works on an open Database inside the caller's
    /// Transaction and needs a file list. The other takes a file path, and its list is optional and
    /// defaults to null.
    /// </summary>
    void DetachXRefs(
        Database database,
        Transaction transaction,
        IEnumerable<string> fileList
    );

    void DetachXRefs(string filepath, IEnumerable<string>? fileList = null);
    void RelativeXRefs(Database database, Transaction transaction, string newFolder);
    void AttachQrCode(Database database, Transaction transaction, BlockTableRecord btr, string url, Point3d location, double width);
    /// <summary>
    /// The measurements come back through the three ref parameters, alongside the bool result.
    /// </summary>
    bool GetPositionAndDimension(Transaction transaction, DBObject dbObject, ref Point3d origin, ref double width,
        ref double height);
    Dictionary<string, string> GeXrefsPath(Database database, bool onlyResolved = false);
    /// <summary>
    /// This variant takes a Layer and returns a bool. The after-duplicate variant takes no Layer
    /// and returns nothing.
    /// </summary>
    bool ResolveBlueprintReferences(Project project, Folder folder, Database database, Layer layer);
    void ResolveBlueprintReferencesAfterDuplicate(Project project, Folder folder, Database database);
    void ReloadXrefsAlone(Database database);
    void ZoomXref(Document document, Database database);
    void AbsoluteXRefs(Database database, Transaction transaction, string newFolder);
    void BackXrefs(Database database, Zoning zoning);
    ObjectId GetXrefBlock(Database database, string xrefName);
    void CopyInfoFromXref(Database database, ObjectId originId, ObjectId destinationId);
}
