// Part of the AutoCAD stand-in (stubs/AutoCAD): stands in for AutoCAD's .NET API, written from the project's callers.
namespace Autodesk.AutoCAD.EditorInput
{
    public class PromptSelectionResult : PromptResult
    {
        internal PromptSelectionResult(PromptStatus status, string stringResult, SelectionSet value) : base(status, stringResult) { Value = value; }
        public SelectionSet Value { get; }
    }
}
