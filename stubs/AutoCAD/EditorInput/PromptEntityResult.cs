// Part of the AutoCAD stand-in (stubs/AutoCAD): stands in for AutoCAD's .NET API, written from the project's callers.
namespace Autodesk.AutoCAD.EditorInput
{
    public class PromptEntityResult : PromptResult
    {
        internal PromptEntityResult(PromptStatus status, string stringResult, Autodesk.AutoCAD.DatabaseServices.ObjectId objectid, Autodesk.AutoCAD.Geometry.Point3d pickedpoint) : base(status, stringResult) { ObjectId = objectid; PickedPoint = pickedpoint; }
        public Autodesk.AutoCAD.DatabaseServices.ObjectId ObjectId { get; }
        public Autodesk.AutoCAD.Geometry.Point3d PickedPoint { get; }
    }
}
