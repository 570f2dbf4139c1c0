// Part of the AutoCAD stand-in (stubs/AutoCAD): stands in for AutoCAD's .NET API, written from the project's callers.
namespace Autodesk.AutoCAD.DatabaseServices
{
    public class ObjectIdCollection : ObjectList<ObjectId>
    {
        public ObjectIdCollection() { }
        public ObjectIdCollection(ObjectId[] values) { items.AddRange(values); }
        public void AddRange(IEnumerable<ObjectId> values) => items.AddRange(values);
        public void CopyTo(ObjectId[] array, int index) => items.CopyTo(array, index);
    }
}
