/*
 * Edits polylines in a drawing's model space. It flattens them onto elevation zero, removes the
 * vertices between two picked points, and merges or subtracts the last created polyline into each
 * other polyline it crosses. AddPolyline and CutPolyline both go through ProcessingPolylineDwg.
 * That method collects and flattens the model-space polylines in one transaction and hands each
 * crossing pair to a callback. Merging is done by GeometryUtils; subtraction goes through regions
 * that are turned back into polylines.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using ZENVERO.Acad.BusinessLogic.Services.Interfaces;
using ZENVERO.Acad.Utils;
using ZENVERO.BusinessLogic.Services;
using ZENVERO.BusinessLogic.Services.Interfaces;

namespace ZENVERO.Acad.BusinessLogic.Services;

public class PolylineService : IPolylineService
{
    public readonly IFC1Logger _fc1Logger;

    public PolylineService(IFC1Logger fC1Logger)
    {
        _fc1Logger = fC1Logger;
    }

    public Polyline Flatten(Polyline polyline)
    {
        _fc1Logger.Information(FC1LoggerForWhat.Acad, $"PolylineService/Flatten for {polyline.ObjectId}");
        //https://forums.autodesk.com/t5/net/converting-a-polyline-to-2d/td-p/5418545
        polyline.Elevation = 0;
        // Each vertex is rewritten from its 3D point's X and Y, dropping Z, and the same instance
        // is returned after being changed in place.
        for (var i = 0; i < polyline.NumberOfVertices; ++i)
        {
            var point = polyline.GetPoint3dAt(i);
            var newPoint = new Point2d(point.X, point.Y);
            polyline.SetPointAt(i, newPoint);
        }

        return polyline;
    }
    
    public void RemoveVertex(Database database, Editor editor, PromptEntityResult vertice1, PromptEntityResult vertice2)
    {
        _fc1Logger.Information(FC1LoggerForWhat.Acad, $"PolylineService/RemoveVertex for {vertice1.ObjectId}");
        var ucsMatrix = editor.CurrentUserCoordinateSystem;
        using (Transaction trans = database.TransactionManager.StartTransaction())
        {
            var polyline = trans.GetObject(vertice1.ObjectId, OpenMode.ForWrite) as Polyline;
            if (polyline == null) return;
            
            // Picked points are in the user coordinate system, so they are transformed by the UCS
            // matrix and projected along the view direction onto the polyline.
            var point1 = polyline.GetClosestPointTo(vertice1.PickedPoint.TransformBy(ucsMatrix),
                editor.GetCurrentView().ViewDirection, false);
            var point2 = polyline.GetClosestPointTo(vertice2.PickedPoint.TransformBy(ucsMatrix),
                editor.GetCurrentView().ViewDirection, false);
            
            // Truncating the curve parameter gives the index of the vertex that starts the picked
            // segment, so a parameter of 3.6 gives vertex 3.
            var index1 = (int)polyline.GetParameterAtPoint(point1);
            var index2 = (int)polyline.GetParameterAtPoint(point2);
            var minIndex = Math.Min(index1, index2);
            var maxIndex = Math.Max(index1, index2);
            
            // Si la différence entre les index est inférieur à la moitié du nombre de sommets
            if (maxIndex - minIndex <= polyline.NumberOfVertices/2)
            {
                // With 10 vertices and indices 2 and 5, the gap of 3 is at most 10/2. The vertex
                // at index 3 is then removed twice, deleting vertices 3 and 4 while 2 and 5 stay.
                for (var i = minIndex + 1; i < maxIndex; i++)
                {
                    polyline.RemoveVertexAt(minIndex + 1);
                }
            }
            else
            {
                // The short way round: the vertices after maxIndex, then those before minIndex.
                var count = polyline.NumberOfVertices;
                for (var i = maxIndex + 1; i < minIndex + count; i++)
                {
                    // The index stays at maxIndex + 1 while trailing vertices remain, then drops
                    // to 0. With 10 vertices and indices 2 and 8, this removes vertices 9, 0 and 1
                    // and keeps 2 through 8.
                    polyline.RemoveVertexAt(i < count ? maxIndex + 1 : 0);
                }
            }

            trans.Commit();
        }
    }

    /// <summary>
    /// Unites the polylines into one region and replaces them with the polylines of its outline,
    /// in model space, within the caller's transaction.
    /// </summary>
    public void Merge(Database database, Transaction transaction, List<Polyline> polylines)
    {
        _fc1Logger.Information(FC1LoggerForWhat.Acad, $"PolylineService/Merge for {polylines.Count} polylines");
        var ms = transaction.GetObject(SymbolUtilityServices.GetBlockModelSpaceId(database), OpenMode.ForWrite) as BlockTableRecord;
        GeometryUtils.MergePolylines(transaction, ms, polylines);
    }

    public void AddPolyline(Database database)
    {
        _fc1Logger.Information(FC1LoggerForWhat.Acad, "PolylineService/AddPolyline");
        ProcessingPolylineDwg(database, AddPolylineInPolyline, false);
    }

    public void CutPolyline(Database database)
    {
        _fc1Logger.Information(FC1LoggerForWhat.Acad, "PolylineService/CutPolyline");
        ProcessingPolylineDwg(database, CutPolylineInPolyline);
    }
    
    private void ProcessingPolylineDwg(Database database, Func<Database, Transaction, Polyline, Polyline, bool> modifyFunc, bool erase = true)
    {
        using (Transaction trans = database.TransactionManager.StartTransaction())
        {
            var blockTable = trans.GetObject(database.BlockTableId, OpenMode.ForRead) as BlockTable;
            var blockModelSpace =
                trans.GetObject(blockTable[BlockTableRecord.ModelSpace], OpenMode.ForWrite) as BlockTableRecord;
            // If model space cannot be opened as a block table record, the method returns without
            // committing, so nothing changes.
            if (blockModelSpace == null) return;

            var lastCreatedPl = EditorUtils.GetLastCreatedPolyline(database, trans);
            lastCreatedPl = Flatten(lastCreatedPl);

            var plList = new List<Polyline>();

            // Every polyline in model space is opened for write and flattened, so this call also
            // changes polylines that never touch the last created one.
            foreach (var btrObjectId in blockModelSpace)
            {
                var pl = trans.GetObject(btrObjectId, OpenMode.ForWrite) as Polyline;
                if (pl != null)
                {
                    plList.Add(Flatten(pl));
                }
            }

            foreach (var pl in plList)
            {
                // The last created polyline is skipped by reference comparison, and only polylines
                // that cross it at least once are passed to the callback.
                if (pl != lastCreatedPl)
                {
                    var intersectionPoints = new Point3dCollection();
                    pl.IntersectWith(lastCreatedPl, Intersect.OnBothOperands, intersectionPoints, 0, 0);
                    if (intersectionPoints.Count > 0)
                    {
                        modifyFunc.Invoke(database, trans, pl, lastCreatedPl);
                    }
                }
            }

            // Cutting erases the last created polyline after use; adding keeps it, since
            // AddPolyline passes false.
            if (erase)
            {
                lastCreatedPl.Erase();
            }
            
            trans.Commit();
        }
    }
    
    /// <summary>
    /// Merges the crossing polyline and the last created one through GeometryUtils in model space,
    /// within the same transaction.
    /// </summary>
    private bool AddPolylineInPolyline(Database database, Transaction transaction, Polyline master, Polyline addPl)
    {
        var ms = transaction.GetObject(SymbolUtilityServices.GetBlockModelSpaceId(database), OpenMode.ForWrite) as BlockTableRecord;
        var lstPoly = new List<Polyline>()
        {
            master,
            addPl
        };

        GeometryUtils.MergePolylines(transaction, ms, lstPoly);
        return true;
    }
    
    private bool CutPolylineInPolyline(Database database, Transaction transaction, Polyline master, Polyline cutPl)
    {
        using (DBObjectCollection objs1 = new DBObjectCollection())
        {
            objs1.Add(master);
            // Each curve is turned into a region and the first region created is taken.
            // Subtracting r2 leaves r1 holding the master's area minus the cut.
            Region? r1 = Region.CreateFromCurves(objs1)[0] as Region;
            Region? r2;
            
            using (DBObjectCollection objs2 = new DBObjectCollection())
            {
                objs2.Add(cutPl);
                r2 = Region.CreateFromCurves(objs2)[0] as Region;
                
                r1?.BooleanOperation(BooleanOperationType.BoolSubtract,r2);
            }

            // The master is erased only when RegionToPolyline reports success; otherwise it is
            // only disposed.
            if (GeometryUtils.RegionToPolyline(database, transaction, r1))
            {
                master.Erase();
            }
            else
            {
                master.Dispose();
            }
            
            r1?.Dispose();
            r2?.Dispose();
        }
 

        return true;
    }
}
