// Part of the AutoCAD stand-in (stubs/AutoCAD): stands in for AutoCAD's .NET API, written from the project's callers.
namespace Autodesk.AutoCAD.DatabaseServices
{
    public enum FileOpenMode
    {
        OpenForReadAndReadShare = 0,
        OpenForReadAndWriteNoShare = 1,
        OpenForReadAndAllShare = 2,
        OpenTryForReadShare = 3,
    }
}
