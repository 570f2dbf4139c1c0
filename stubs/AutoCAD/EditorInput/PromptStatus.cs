// Part of the AutoCAD stand-in (stubs/AutoCAD): stands in for AutoCAD's .NET API, written from the project's callers.
namespace Autodesk.AutoCAD.EditorInput
{
    public enum PromptStatus
    {
        None = 0,
        OK = 3,
        Keyword = 4,
        Cancel = 5,
        Error = 6,
    }
}
