/*
 * Text operations on a database: aligning, centering, merging, sizing and creating MText, plus
 * importing or copying text from external references through a transformation matrix.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using ZENVERO.Models.Models;

namespace ZENVERO.Acad.BusinessLogic.Services.Interfaces;

public interface ITextService
{
    void Align(Database database, List<ObjectId> entities, Matrix3d ucs, bool isX);
    void AutoCenter(Database database, List<ObjectId> ids);
    void AutomaticTexts(Zoning zoning, Database database, string zoneName);
    void AutoMerge(Database database);
    /// <summary>
    /// AutoSize returns a double, and its sector count is optional and defaults to 1 when omitted.
    /// </summary>
    double AutoSize(Zoning zoning, Database database, int numberOfSectors = 1);
    void CreateMtext(Database database, MText src, Point3d endPt, string newValue);
    void Merge(Database database, List<ObjectId> textsId);
    void ImportTextFromXref(Database database, ObjectId id, Matrix3d transform, ObjectId xrefRefId);
    void ChangeStyleHeight(Database database);
    void CopyTextFromXref(Database database, ObjectId id, Matrix3d transform);
}
