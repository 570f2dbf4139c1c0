// Part of the AutoCAD stand-in (stubs/AutoCAD): stands in for AutoCAD's .NET API, written from the project's callers.
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD.DatabaseServices
{
    /// <summary>
    /// Hands out the database's single instance of each object, remembers the state each had when first opened,
    /// and on Abort (or Dispose without Commit) puts those states back and drops the objects created meanwhile.
    /// A nested transaction that commits hands what it holds to its parent.
    /// </summary>
    public class Transaction : RXObject, IDisposable
    {
        private readonly TransactionManager manager;
        private readonly Dictionary<DBObject, byte[]> states = new(ReferenceEqualityComparer.Instance);
        private readonly HashSet<DBObject> written = new(ReferenceEqualityComparer.Instance);
        private readonly List<DBObject> created = new();
        private bool ended;

        internal Transaction(TransactionManager manager) { this.manager = manager; }

        public TransactionManager TransactionManager => manager;
        public bool IsDisposed => ended;

        public DBObject GetObject(ObjectId id, OpenMode mode) => GetObject(id, mode, false, false);
        public DBObject GetObject(ObjectId id, OpenMode mode, bool openErased) => GetObject(id, mode, openErased, false);
        public virtual DBObject GetObject(ObjectId id, OpenMode mode, bool openErased, bool forceOpenOnLockedLayer)
        {
            if (ended) throw new Runtime.Exception(ErrorStatus.NotApplicable, "The transaction has ended.");
            if (id.IsNull) throw new Runtime.Exception(ErrorStatus.NullObjectId);
            var obj = id.Database.Open(id, mode, openErased, forceOpenOnLockedLayer);
            Track(obj, mode == OpenMode.ForWrite);
            return obj;
        }

        internal void Track(DBObject obj, bool write)
        {
            if (!states.ContainsKey(obj))
            {
                var state = StateFiler.Save(obj);
                states[obj] = state;
                obj.openState ??= state;
            }
            if (write) { written.Add(obj); obj.writeEnabled = true; }
        }

        internal void RegisterNew(DBObject obj) { if (!created.Contains(obj)) created.Add(obj); }

        public void AddNewlyCreatedDBObject(DBObject obj, bool add)
        {
            if (add) { RegisterNew(obj); obj.writeEnabled = true; }
            else created.Remove(obj);
        }

        public virtual void Commit()
        {
            if (ended) throw new Runtime.Exception(ErrorStatus.NotApplicable, "The transaction has ended.");
            ended = true;
            var parent = manager?.Remove(this);
            if (parent != null)
            {
                foreach (var kv in states) if (!parent.states.ContainsKey(kv.Key)) parent.states[kv.Key] = kv.Value;
                foreach (var o in written) parent.written.Add(o);
                foreach (var o in created) parent.RegisterNew(o);
                return;
            }
            var changed = written.Where(o => !created.Contains(o) && !states[o].AsSpan().SequenceEqual(StateFiler.Save(o))).ToList();
            Close();
            foreach (var o in changed) o.RaiseModified();
        }

        public virtual void Abort()
        {
            if (ended) return;
            ended = true;
            manager?.Remove(this);
            foreach (var kv in states)
            {
                if (created.Contains(kv.Key)) continue;
                StateFiler.Load(kv.Key, kv.Value, h => new ObjectId(kv.Key.database, h));
            }
            foreach (var o in created) o.database?.Forget(o);
            Close();
        }

        private void Close()
        {
            foreach (var o in states.Keys) { o.writeEnabled = false; o.openState = null; o.forcedOpen = false; }
            foreach (var o in created) o.writeEnabled = false;
        }

        public virtual void Dispose() { if (!ended) Abort(); }
    }
}
