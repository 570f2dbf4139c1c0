// Part of the AutoCAD stand-in (stubs/AutoCAD): stands in for AutoCAD's .NET API, written from the project's callers.
namespace Autodesk.AutoCAD.Colors
{
    public enum ColorMethod : byte
    {
        ByLayer = 0,
        ByBlock = 1,
        ByColor = 2,
        ByAci = 3,
        None = 8,
    }
}
