// Part of the AutoCAD stand-in (stubs/AutoCAD): stands in for AutoCAD's .NET API, written from the project's callers.
namespace Autodesk.AutoCAD.ApplicationServices
{
    public enum DocumentLockMode
    {
        NotLocked = 0,
        AutoWrite = 1,
        Read = 2,
        ProtectedAutoWrite = 4,
        Write = 8,
        ExclusiveWrite = 16,
    }
}
