// Part of the AutoCAD stand-in (stubs/AutoCAD): stands in for AutoCAD's .NET API, written from the project's callers.
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.DatabaseServices
{
    /// <summary>A vertex of a heavy polyline, an object of its own.</summary>
    public abstract class HeavyVertex : Entity
    {
        protected HeavyVertex() { }
        protected HeavyVertex(Point3d position) { Position = position; }
        public Point3d Position { get; set; }
    }
}
