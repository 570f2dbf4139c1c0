// Part of the AutoCAD stand-in (stubs/AutoCAD): stands in for AutoCAD's .NET API, written from the project's callers.
namespace Autodesk.AutoCAD.Runtime
{
    public sealed class DynamicLinker
    {
        /// <summary>Language of the host product (1033 = English).</summary>
        public int ProductLcid { get; set; } = 1033;
    }
}
