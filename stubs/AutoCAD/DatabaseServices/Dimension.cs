// Part of the AutoCAD stand-in (stubs/AutoCAD): stands in for AutoCAD's .NET API, written from the project's callers.
namespace Autodesk.AutoCAD.DatabaseServices
{
    /// <summary>Known by its type only.</summary>
    public class Dimension : Entity
    {
    }
}
