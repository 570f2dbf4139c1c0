// Part of the AutoCAD stand-in (stubs/AutoCAD): stands in for AutoCAD's .NET API, written from the project's callers.
namespace Autodesk.AutoCAD.Windows
{
    public enum PaletteSetTitleBarLocation
    {
        Left = 0,
        Right = 1,
    }
}
