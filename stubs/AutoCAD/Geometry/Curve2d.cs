// Part of the AutoCAD stand-in (stubs/AutoCAD): stands in for AutoCAD's .NET API, written from the project's callers.
namespace Autodesk.AutoCAD.Geometry
{
    /// <summary>Base of the 2D curves (segments and arcs) that a hatch loop's edges can be.</summary>
    public abstract class Curve2d
    {
    }
}
