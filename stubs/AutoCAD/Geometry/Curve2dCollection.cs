// Part of the AutoCAD stand-in (stubs/AutoCAD): stands in for AutoCAD's .NET API, written from the project's callers.
using System.Collections.ObjectModel;

namespace Autodesk.AutoCAD.Geometry
{
    public class Curve2dCollection : Collection<Curve2d>
    {
    }
}
