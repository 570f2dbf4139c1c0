// Part of the AutoCAD stand-in (stubs/AutoCAD): stands in for AutoCAD's .NET API, written from the project's callers.
using System.Collections;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public class ObjectIdCollection : IList, IEnumerable<ObjectId>, IDisposable
    {
        private readonly List<ObjectId> ids = new();
        public ObjectIdCollection() { }
        public ObjectIdCollection(ObjectId[] values) { ids.AddRange(values); }
        public int Count => ids.Count;
        public ObjectId this[int index] { get => ids[index]; set => ids[index] = value; }
        public int Add(ObjectId value) { ids.Add(value); return ids.Count - 1; }
        public void AddRange(IEnumerable<ObjectId> values) => ids.AddRange(values);
        public bool Contains(ObjectId value) => ids.Contains(value);
        public int IndexOf(ObjectId value) => ids.IndexOf(value);
        public void Insert(int index, ObjectId value) => ids.Insert(index, value);
        public void Remove(ObjectId value) => ids.Remove(value);
        public void RemoveAt(int index) => ids.RemoveAt(index);
        public void Clear() => ids.Clear();
        public void CopyTo(ObjectId[] array, int index) => ids.CopyTo(array, index);
        public IEnumerator<ObjectId> GetEnumerator() => ids.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => ids.GetEnumerator();
        public void Dispose() { }

        object IList.this[int index] { get => ids[index]; set => ids[index] = (ObjectId)value; }
        bool IList.IsFixedSize => false;
        bool IList.IsReadOnly => false;
        bool ICollection.IsSynchronized => false;
        object ICollection.SyncRoot => ids;
        int IList.Add(object value) => Add((ObjectId)value);
        bool IList.Contains(object value) => value is ObjectId o && Contains(o);
        int IList.IndexOf(object value) => value is ObjectId o ? IndexOf(o) : -1;
        void IList.Insert(int index, object value) => Insert(index, (ObjectId)value);
        void IList.Remove(object value) { if (value is ObjectId o) Remove(o); }
        void ICollection.CopyTo(Array array, int index) => ((ICollection)ids).CopyTo(array, index);
    }
}
