using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using ZENVERO.Acad.Utils;
using ZENVERO.Acad.Utils.Extensions.GeometryExtensions;

namespace ZENVERO.Acad.BusinessLogic.Services
{
  public partial class ImportRevitService
  {
    /// <summary>
    /// Draws each loop of the hatch as a closed polyline on layer ZONING, appended to the block and
    /// to the transaction, and returns their ids with the outer loop first and the islands after.
    /// </summary>
    private List<ObjectId> CreateHatchLoop(Transaction transaction, BlockTableRecord blockTableRecord, Hatch hatch)
    {
      var plane = new Plane(Point3d.Origin, hatch.Normal);
      var loops = Enumerable.Range(0, hatch.NumberOfLoops).Select(hatch.GetLoopAt)
        .OrderBy(loop => (loop.LoopType & (HatchLoopTypes.External | HatchLoopTypes.Outermost)) != 0 ? 0 : 1);
      var polylineIds = new List<ObjectId>();
      foreach (var loop in loops)
      {
        var segments = new PolylineSegmentCollection();
        if (loop.IsPolyline)
        {
          for (int i = 0; i < loop.Polyline.Count; i++)
          {
            var vertex = loop.Polyline[i];
            var next = loop.Polyline[(i + 1) % loop.Polyline.Count];
            // A loop may repeat its first vertex at its end: that closing segment has no length.
            if (!vertex.Vertex.IsEqualTo(next.Vertex))
              segments.Add(new PolylineSegment(vertex.Vertex, next.Vertex, vertex.Bulge));
          }
        }
        else
        {
          foreach (Curve2d curve in loop.Curves)
          {
            if (curve is LineSegment2d line)
              segments.Add(new PolylineSegment(line));
            else if (curve is CircularArc2d arc)
              segments.Add(new PolylineSegment(arc));
          }
        }

        foreach (var chain in segments.Join())
        {
          var polyline = chain.ToPolyline();
          if (polyline == null)
            continue;
          DrawingUtils.CleanPolyline(polyline);
          polyline.Closed = true;
          polyline.TransformBy(Matrix3d.PlaneToWorld(plane));
          polyline.Elevation = hatch.Elevation;
          polyline.Layer = "ZONING";
          blockTableRecord.AppendEntity(polyline);
          transaction.AddNewlyCreatedDBObject(polyline, true);
          polylineIds.Add(polyline.ObjectId);
        }
      }
      return polylineIds;
    }
  }
}
