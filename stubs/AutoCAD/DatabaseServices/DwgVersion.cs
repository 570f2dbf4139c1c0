// Part of the AutoCAD stand-in (stubs/AutoCAD): stands in for AutoCAD's .NET API, written from the project's callers.
namespace Autodesk.AutoCAD.DatabaseServices
{
    public enum DwgVersion
    {
        Current = 33,
        Newest = 33,
        AC1032 = 33,
        AC1027 = 31,
        AC1024 = 29,
    }
}
