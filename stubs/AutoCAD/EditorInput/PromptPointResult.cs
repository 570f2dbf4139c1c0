// Part of the AutoCAD stand-in (stubs/AutoCAD): stands in for AutoCAD's .NET API, written from the project's callers.
namespace Autodesk.AutoCAD.EditorInput
{
    public class PromptPointResult : PromptResult
    {
        internal PromptPointResult(PromptStatus status, string stringResult, Autodesk.AutoCAD.Geometry.Point3d value) : base(status, stringResult) { Value = value; }
        public Autodesk.AutoCAD.Geometry.Point3d Value { get; }
    }
}
