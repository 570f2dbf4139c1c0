// Part of the AutoCAD stand-in (stubs/AutoCAD): stands in for AutoCAD's .NET API, written from the project's callers.
using System.Collections;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD.DatabaseServices
{
    /// <summary>Keys (without regard to case) to owned objects, in the order they were set.</summary>
    public class DBDictionary : DBObject, IEnumerable<DBDictionaryEntry>
    {
        internal List<DBDictionaryEntry> entries = new();

        private IEnumerable<DBDictionaryEntry> Live => entries.Where(e => database?.Find(e.Value.Handle.Value) is { erased: false });
        private int IndexOf(string key) => entries.FindIndex(e => string.Equals(e.Key, key, StringComparison.OrdinalIgnoreCase) && database?.Find(e.Value.Handle.Value) is { erased: false });

        public int Count => Live.Count();
        public bool Contains(string key) => IndexOf(key) >= 0;
        public bool Contains(ObjectId id) => Live.Any(e => e.Value == id);
        public ObjectId GetAt(string key) { int i = IndexOf(key); return i >= 0 ? entries[i].Value : throw new Runtime.Exception(ErrorStatus.KeyNotFound, "No entry " + key); }
        public string NameAt(ObjectId id) => KeyOf(id) ?? throw new Runtime.Exception(ErrorStatus.KeyNotFound);
        internal string KeyOf(ObjectId id) => entries.Where(e => e.Value == id).Select(e => e.Key).FirstOrDefault();

        /// <summary>Puts the object under the key (adding it to the database when it is new); an object already under that key is erased.</summary>
        public ObjectId SetAt(string searchKey, DBObject newValue)
        {
            if (database == null) throw new Runtime.Exception(ErrorStatus.NotApplicable, "The dictionary is not in a database.");
            database.TransactionManager.TopTransaction?.Track(this, true);
            int i = IndexOf(searchKey);
            if (i >= 0)
            {
                var old = database.Find(entries[i].Value.Handle.Value);
                if (old != null && old != newValue) { database.TransactionManager.TopTransaction?.Track(old, true); old.erased = true; }
                entries.RemoveAt(i);
            }
            var id = newValue.database == null ? database.AddObject(newValue, ObjectId) : newValue.ObjectId;
            newValue.ownerId = ObjectId;
            entries.Add(new DBDictionaryEntry(searchKey, id));
            return id;
        }

        public ObjectId Remove(string key)
        {
            int i = IndexOf(key);
            if (i < 0) throw new Runtime.Exception(ErrorStatus.KeyNotFound, "No entry " + key);
            database?.TransactionManager.TopTransaction?.Track(this, true);
            var id = entries[i].Value;
            entries.RemoveAt(i);
            return id;
        }

        public void Remove(ObjectId id)
        {
            database?.TransactionManager.TopTransaction?.Track(this, true);
            entries.RemoveAll(e => e.Value == id);
        }

        /// <summary>
        /// This does not check whether newName is already taken, so two entries can end up sharing
        /// a key; AutoCAD refuses a name that is already in use.
        /// </summary>
        public void SetName(string oldName, string newName)
        {
            int i = IndexOf(oldName);
            if (i < 0) throw new Runtime.Exception(ErrorStatus.KeyNotFound, "No entry " + oldName);
            database?.TransactionManager.TopTransaction?.Track(this, true);
            entries[i] = new DBDictionaryEntry(newName, entries[i].Value);
        }

        public IEnumerator<DBDictionaryEntry> GetEnumerator() => Live.ToList().GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
