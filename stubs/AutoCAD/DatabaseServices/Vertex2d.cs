// Part of the AutoCAD stand-in (stubs/AutoCAD): stands in for AutoCAD's .NET API, written from the project's callers.
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public class Vertex2d : HeavyVertex
    {
        public Vertex2d() { }
        public Vertex2d(Point3d position) : base(position) { }
    }
}
