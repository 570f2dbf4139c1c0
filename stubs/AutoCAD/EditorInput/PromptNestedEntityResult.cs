// Part of the AutoCAD stand-in (stubs/AutoCAD): stands in for AutoCAD's .NET API, written from the project's callers.
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.EditorInput
{
    public class PromptNestedEntityResult : PromptEntityResult
    {
        private readonly ObjectId[] containers;
        internal PromptNestedEntityResult(PromptStatus status, ObjectId id, Point3d picked, Matrix3d transform, ObjectId[] containers) : base(status, null, id, picked)
        {
            Transform = transform; this.containers = containers;
        }
        public Matrix3d Transform { get; }
        public ObjectId[] GetContainers() => (ObjectId[])containers.Clone();
    }
}
