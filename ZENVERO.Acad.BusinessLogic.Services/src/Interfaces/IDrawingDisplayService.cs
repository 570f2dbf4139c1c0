/*
 * Declares zoom operations on an open document: fit all content, fit one database object, or fit a
 * window given by two corner points.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

namespace ZENVERO.Acad.BusinessLogic.Services.Interfaces;

public interface IDrawingDisplayService
{
    void ZoomAll(Document document);
    void ZoomOnObject(Document document, ObjectId objectId);
    void ZoomOnObject(
        Document document, 
        Point3d pointLeftBottom,
        Point3d pointRightTop
    );
}
