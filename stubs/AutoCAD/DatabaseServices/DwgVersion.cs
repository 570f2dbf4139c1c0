// Part of the AutoCAD stand-in (stubs/AutoCAD): stands in for AutoCAD's .NET API, written from the project's callers.
namespace Autodesk.AutoCAD.DatabaseServices
{
    public enum DwgVersion
    {
        Current = 3,
        Newest = 3,
        AC1032 = 3,
        AC1027 = 2,
        AC1024 = 1,
    }
}
