// Part of the AutoCAD stand-in (stubs/AutoCAD): stands in for AutoCAD's .NET API, written from the project's callers.
using System.Collections.ObjectModel;

namespace Autodesk.AutoCAD.Geometry
{
    public class Point3dCollection : Collection<Point3d>, IDisposable
    {
        public Point3dCollection() { }
        public Point3dCollection(Point3d[] points) { foreach (var p in points) Add(p); }
        public new int Add(Point3d p) { base.Add(p); return Count - 1; }
        public void Dispose() { }
    }
}
