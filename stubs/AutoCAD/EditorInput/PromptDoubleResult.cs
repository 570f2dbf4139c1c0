// Part of the AutoCAD stand-in (stubs/AutoCAD): stands in for AutoCAD's .NET API, written from the project's callers.
namespace Autodesk.AutoCAD.EditorInput
{
    public class PromptDoubleResult : PromptResult
    {
        internal PromptDoubleResult(PromptStatus status, string stringResult, double value) : base(status, stringResult) { Value = value; }
        public double Value { get; }
    }
}
