// Part of the AutoCAD stand-in (stubs/AutoCAD): stands in for AutoCAD's .NET API, written from the project's callers.
namespace Autodesk.AutoCAD.DatabaseServices
{
    public enum ImageDisplayOptions
    {
        Show = 1,
        ShowUnAligned = 2,
        Clip = 4,
        Transparent = 8,
    }
}
