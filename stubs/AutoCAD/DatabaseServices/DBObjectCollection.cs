// Part of the AutoCAD stand-in (stubs/AutoCAD): stands in for AutoCAD's .NET API, written from the project's callers.
using System.Collections;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public class DBObjectCollection : IList, IEnumerable<DBObject>, IDisposable
    {
        private readonly List<DBObject> items = new();
        public int Count => items.Count;
        public DBObject this[int index] { get => items[index]; set => items[index] = value; }
        public int Add(DBObject value) { items.Add(value); return items.Count - 1; }
        public bool Contains(DBObject value) => items.Contains(value);
        public int IndexOf(DBObject value) => items.IndexOf(value);
        public void Insert(int index, DBObject value) => items.Insert(index, value);
        public void Remove(DBObject value) => items.Remove(value);
        public void RemoveAt(int index) => items.RemoveAt(index);
        public void Clear() => items.Clear();
        public IEnumerator<DBObject> GetEnumerator() => items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => items.GetEnumerator();
        public void Dispose() { }

        object IList.this[int index] { get => items[index]; set => items[index] = (DBObject)value; }
        bool IList.IsFixedSize => false;
        bool IList.IsReadOnly => false;
        bool ICollection.IsSynchronized => false;
        object ICollection.SyncRoot => items;
        int IList.Add(object value) => Add((DBObject)value);
        bool IList.Contains(object value) => value is DBObject o && Contains(o);
        int IList.IndexOf(object value) => value is DBObject o ? IndexOf(o) : -1;
        void IList.Insert(int index, object value) => Insert(index, (DBObject)value);
        void IList.Remove(object value) { if (value is DBObject o) Remove(o); }
        void ICollection.CopyTo(Array array, int index) => ((ICollection)items).CopyTo(array, index);
    }
}
