/*
 * Merges a set of polylines into one closed polyline through a native routine. SetObjectIds must
 * run first to record the ids, and DMergePolyline reopens them for write in the caller's
 * transaction. MultiMerge flattens their vertices into coordinate arrays and calls the native
 * routine on a worker thread with a ten-second limit. It builds the result from the returned
 * coordinates on the first source's layer and by default erases the sources.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Threading;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

namespace ZENVERO.Acad.Utils;

public class DisjointMerge
{
    /// <summary>
    /// Ids of the polylines to merge; null until SetObjectIds runs.
    /// </summary>
    private List<ObjectId> _objectsId;

    [DllImport("libdisjointmerge.dll")]
    private static extern int plFusionWithPlsFlat(double[] plls0, int[] nelts, int npls, double[] l, int nmax,
        double dmax);

    public void SetObjectIds(List<Polyline> result)
    {
        _objectsId = new List<ObjectId>();
        foreach (var pl in result) _objectsId.Add(pl.ObjectId);
    }

    /// <summary>
    /// Returns false when the merge yields no polyline; the result is always appended to model
    /// space.
    /// </summary>
    public bool DMergePolyline(Database database, Transaction transaction)
    {
        var polylines = new List<Polyline>();
        var blockTable = (BlockTable)transaction.GetObject(database.BlockTableId, OpenMode.ForRead);
        var blockTableRecord =
            transaction.GetObject(blockTable[BlockTableRecord.ModelSpace], OpenMode.ForWrite) as BlockTableRecord;
        GetPolylinesData(transaction, polylines);
        if (MultiMerge(polylines, blockTableRecord, database, transaction) == null)
            return false;
        return true;
    }

    internal static Polyline MultiMerge(List<Polyline> polylines, BlockTableRecord blockTableRecord, Database database,
        Transaction transaction, bool erase = true)
    {
        // Vertices are packed as x, y pairs for all polylines in order, and pointsByPolyline gives
        // each one's vertex count so the native side can split them; the result buffer holds 500
        // points.
        var points = new List<double>();
        var pointsByPolyline = new List<int>();
        var fusion = new double[1000];

        foreach (var pl in polylines)
        {
            for (var i = 0; i < pl.NumberOfVertices; i++)
            {
                points.Add(pl.GetPoint2dAt(i).X);
                points.Add(pl.GetPoint2dAt(i).Y);
            }

            pointsByPolyline.Add(pl.NumberOfVertices);
        }

        var nbVertices = 0;

        var thread = new Thread(new ThreadStart(() =>
        {
            GetNbVertices(out nbVertices, polylines, database, points, pointsByPolyline, fusion);
        }));

        thread.Start();
        // If the worker has not finished within ten seconds it is aborted; nbVertices stays 0
        // unless the worker wrote it, and then no polyline is made.
        if (!thread.Join(TimeSpan.FromSeconds(10)))
        {
            thread.Abort();
        }

        // Fewer than three vertices cannot enclose an area, so nothing is created.
        if (nbVertices > 2)
        {
            var newPl = new Polyline(nbVertices);
            var inc = 0;
            for (var i = 0; i < nbVertices; i++)
            {
                // The merged outline is read from the buffer as consecutive x, y pairs.
                newPl.AddVertexAt(i, new Point2d(fusion[inc], fusion[inc + 1]), 0, 0, 0);
                inc += 2;
            }

            newPl.Closed = true;
            newPl.Layer = polylines.First().Layer;

            blockTableRecord.AppendEntity(newPl);
            transaction.AddNewlyCreatedDBObject(newPl, true);

            if (erase)
                foreach (var pl in polylines)
                {
                    // The source polylines may be open for read only, so each one that is not
                    // already writable is upgraded before erasing.
                    var upgraded = !pl.IsWriteEnabled;
                    if (upgraded) pl.UpgradeOpen();
                    pl.Erase(true);
                    if (upgraded) pl.DowngradeOpen();
                }

            return newPl;
        }

        return null;
    }

    /// <summary>
    /// The attribute lets the catch below see access violations raised inside the native code, and
    /// such failures are reported as a count of 0.
    /// </summary>
    [HandleProcessCorruptedStateExceptions]
    private static void GetNbVertices(out int nbVertices, List<Polyline> polylines, Database database,
        List<double> points,
        List<int> pointsByPolyline, double[] fusion)
    {
        try
        {
            // The native call returns the merged vertex count and fills fusion with their
            // coordinates.
            nbVertices = plFusionWithPlsFlat(points.ToArray(), pointsByPolyline.ToArray(), polylines.Count, fusion, 500,
                1.0 / Math.Round(
                    GeometryUtils.ConvertToUnit(1, database.Insunits,
                        UnitsValue.Meters), 10));
        }
        catch
        {
            nbVertices = 0;
        }
    }

    private void GetPolylinesData(Transaction transaction, List<Polyline> polylines)
    {
        foreach (var objId in _objectsId)
        {
            // Ids that do not open as polylines are dropped without error.
            var polyline = transaction.GetObject(objId, OpenMode.ForWrite) as Polyline;
            if (polyline != null)
            {
                polylines.Add(polyline);
            }
        }
    }
}
