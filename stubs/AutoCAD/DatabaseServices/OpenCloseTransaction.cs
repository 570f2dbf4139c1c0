// Part of the AutoCAD stand-in (stubs/AutoCAD): stands in for AutoCAD's .NET API, written from the project's callers.
namespace Autodesk.AutoCAD.DatabaseServices
{
    /// <summary>A transaction outside the managers' stacks; it can open objects of any database.</summary>
    public class OpenCloseTransaction : Transaction
    {
        public OpenCloseTransaction() : base(null) { }
    }
}
