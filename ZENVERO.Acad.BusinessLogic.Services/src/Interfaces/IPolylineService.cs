/*
 * Polyline editing: removing vertices picked through the Editor, merging a list inside a caller
 * transaction, adding and cutting polylines, and flattening one polyline into a returned Polyline.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;

namespace ZENVERO.Acad.BusinessLogic.Services.Interfaces;

public interface IPolylineService
{
    void RemoveVertex(Database database, Editor editor, PromptEntityResult vertice1, PromptEntityResult vertice2);
    void Merge(Database database, Transaction transaction, List<Polyline> polylines);
    void AddPolyline(Database database);
    void CutPolyline(Database database);
    Polyline Flatten(Polyline polyline);
}
