// Part of the AutoCAD stand-in (stubs/AutoCAD): stands in for AutoCAD's .NET API, written from the project's callers.
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.DatabaseServices
{
    /// <summary>
    /// One boundary loop of a hatch, in the hatch's plane: a polyline (vertices with bulges) when IsPolyline,
    /// else edge curves. The stand-in keeps every loop as the points of its boundary, so its loops are polylines.
    /// </summary>
    public class HatchLoop
    {
        public HatchLoop(HatchLoopTypes loopType) { LoopType = loopType; }
        public HatchLoopTypes LoopType { get; }
        public bool IsPolyline => Polyline.Count > 0;
        public BulgeVertexCollection Polyline { get; } = new();
        public Curve2dCollection Curves { get; } = new();
    }
}
