// Part of the AutoCAD stand-in (stubs/AutoCAD): stands in for AutoCAD's .NET API, written from the project's callers.
using System.Collections;

namespace Autodesk.AutoCAD.DatabaseServices
{
    /// <summary>The list behind DBObjectCollection and ObjectIdCollection.</summary>
    public abstract class ObjectList<T> : IList, IEnumerable<T>, IDisposable
    {
        protected readonly List<T> items = new();
        public int Count => items.Count;
        public T this[int index] { get => items[index]; set => items[index] = value; }
        public int Add(T value) { items.Add(value); return items.Count - 1; }
        public bool Contains(T value) => items.Contains(value);
        public int IndexOf(T value) => items.IndexOf(value);
        public void Insert(int index, T value) => items.Insert(index, value);
        public void Remove(T value) => items.Remove(value);
        public void RemoveAt(int index) => items.RemoveAt(index);
        public void Clear() => items.Clear();
        public IEnumerator<T> GetEnumerator() => items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => items.GetEnumerator();
        /// <summary>
        /// Does nothing here, while AutoCAD's collections release their native list on Dispose.
        /// </summary>
        public void Dispose() { }

        object IList.this[int index] { get => items[index]; set => items[index] = (T)value; }
        bool IList.IsFixedSize => false;
        bool IList.IsReadOnly => false;
        bool ICollection.IsSynchronized => false;
        object ICollection.SyncRoot => items;
        int IList.Add(object value) => Add((T)value);
        bool IList.Contains(object value) => value is T o && Contains(o);
        int IList.IndexOf(object value) => value is T o ? IndexOf(o) : -1;
        void IList.Insert(int index, object value) => Insert(index, (T)value);
        void IList.Remove(object value) { if (value is T o) Remove(o); }
        void ICollection.CopyTo(Array array, int index) => ((ICollection)items).CopyTo(array, index);
    }
}
