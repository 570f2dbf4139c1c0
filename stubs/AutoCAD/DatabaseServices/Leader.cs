// Part of the AutoCAD stand-in (stubs/AutoCAD): stands in for AutoCAD's .NET API, written from the project's callers.
using Autodesk.AutoCAD.Colors;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public class Leader : Curve
    {
        public Color Dimclrd { get; set; } = Color.FromColorIndex(ColorMethod.ByBlock, 0);
    }
}
