// Part of the AutoCAD stand-in (stubs/AutoCAD): stands in for AutoCAD's .NET API, written from the project's callers.
using System.Collections;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public class DynamicBlockReferencePropertyCollection : IEnumerable<DynamicBlockReferenceProperty>
    {
        private readonly List<DynamicBlockReferenceProperty> items;
        internal DynamicBlockReferencePropertyCollection(List<DynamicBlockReferenceProperty> items) { this.items = items; }
        public int Count => items.Count;
        public DynamicBlockReferenceProperty this[int index] => items[index];
        public IEnumerator<DynamicBlockReferenceProperty> GetEnumerator() => items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
