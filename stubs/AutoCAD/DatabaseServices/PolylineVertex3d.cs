// Part of the AutoCAD stand-in (stubs/AutoCAD): stands in for AutoCAD's .NET API, written from the project's callers.
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public class PolylineVertex3d : HeavyVertex
    {
        public PolylineVertex3d() { }
        public PolylineVertex3d(Point3d position) : base(position) { }
    }
}
