// Part of the AutoCAD stand-in (stubs/AutoCAD): stands in for AutoCAD's .NET API, written from the project's callers.
using System.Runtime.CompilerServices;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD.DatabaseServices
{
    /// <summary>Base of every database object; its instance fields are its state (see StateFiler).</summary>
    public class DBObject : RXObject, IDisposable
    {
        [NonSerialized] internal Database database;
        [NonSerialized] internal ObjectId objectId;
        [NonSerialized] internal bool writeEnabled;
        [NonSerialized] internal bool modifiedFlag;
        [NonSerialized] internal byte[] openState;
        [NonSerialized] internal bool forcedOpen;
        internal ObjectId ownerId;
        internal bool erased;
        internal List<ObjectId> reactorIds = new();
        internal List<TypedValue> xData;

        public event EventHandler Modified;
        public event EventHandler Erased;

        public ObjectId ObjectId => objectId;
        public ObjectId Id => objectId;
        public Handle Handle => objectId.Handle;
        public Database Database => database;
        public ObjectId OwnerId { get => ownerId; set => ownerId = value; }
        public bool IsErased => erased;
        public bool IsWriteEnabled => writeEnabled;
        public bool IsReadEnabled => true;
        public bool IsNewObject => database == null;
        public bool IsPersistent => database != null;
        /// <summary>True while the object's state differs from when it was opened, or while its Modified event is raised.</summary>
        public bool IsModified => modifiedFlag || (openState != null && !openState.AsSpan().SequenceEqual(StateFiler.Save(this)));

        /// <summary>An entity whose layer is locked: opening it for write needs forceOpenOnLockedLayer.</summary>
        internal bool OnLockedLayer => this is Entity e && database?.Find(e.LayerId.Handle.Value) is LayerTableRecord { IsLocked: true };

        public void UpgradeOpen()
        {
            if (!writeEnabled && !forcedOpen && OnLockedLayer) throw new Runtime.Exception(ErrorStatus.OnLockedLayer, "The object is on a locked layer.");
            writeEnabled = true;
            database?.TransactionManager.TopTransaction?.Track(this, true);
        }
        public void DowngradeOpen() => writeEnabled = false;

        public void Erase() => Erase(true);
        public void Erase(bool erasing)
        {
            if (erasing == erased) return;
            database?.TransactionManager.TopTransaction?.Track(this, true);
            erased = erasing;
            if (erasing) Erased?.Invoke(this, EventArgs.Empty);
        }

        internal void RaiseModified()
        {
            modifiedFlag = true;
            try { Modified?.Invoke(this, EventArgs.Empty); }
            finally { modifiedFlag = false; }
        }

        public ResultBuffer XData
        {
            get => xData == null ? null : new ResultBuffer(xData.ToArray());
            set => xData = value?.AsArray().ToList();
        }

        public ObjectId[] GetPersistentReactorIds() => reactorIds.ToArray();
        public void AddPersistentReactor(ObjectId id) { if (!reactorIds.Contains(id)) reactorIds.Add(id); }
        public void RemovePersistentReactor(ObjectId id) => reactorIds.Remove(id);

        /// <summary>A copy that belongs to no database.</summary>
        public virtual object Clone()
        {
            var copy = (DBObject)RuntimeHelpers.GetUninitializedObject(GetType());
            StateFiler.Load(copy, StateFiler.Save(this), h => new ObjectId(database, h));
            copy.ownerId = ObjectId.Null;
            copy.erased = false;
            copy.writeEnabled = true;
            return copy;
        }

        /// <summary>Copies the state of another object of the same kind (identity and owner stay).</summary>
        public virtual void CopyFrom(RXObject source)
        {
            if (source is not DBObject other) throw new Runtime.Exception(ErrorStatus.InvalidInput);
            var owner = ownerId;
            var common = GetType().IsInstanceOfType(other) ? GetType() : other.GetType().IsInstanceOfType(this) ? other.GetType() : throw new Runtime.Exception(ErrorStatus.InvalidInput);
            foreach (var f in StateFiler.Fields(common)) f.SetValue(this, f.GetValue(other));
            ownerId = owner;
            erased = false;
        }

        /// <summary>Puts the new object in this one's place: same id, owner and handle; this one leaves the database.</summary>
        public void HandOverTo(DBObject newObject, bool keepXData, bool keepExtensionDictionary)
        {
            if (database == null) throw new Runtime.Exception(ErrorStatus.NotApplicable);
            if (keepXData) newObject.xData = xData;
            database.Replace(this, newObject);
        }

        internal virtual void OnAdded(Database db) { }

        public virtual void Dispose() { }
    }
}
