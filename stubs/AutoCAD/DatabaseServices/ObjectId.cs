// Part of the AutoCAD stand-in (stubs/AutoCAD): stands in for AutoCAD's .NET API, written from the project's callers.
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD.DatabaseServices
{
    /// <summary>Identifies an object of a database: the database and the object's handle.</summary>
    public struct ObjectId : IEquatable<ObjectId>, IComparable<ObjectId>
    {
        private readonly Database database;
        private readonly long handle;

        internal ObjectId(Database database, long handle) { this.database = database; this.handle = handle; }

        public static ObjectId Null => default;
        public bool IsNull => database == null || handle == 0;
        public Database Database => database;
        public Handle Handle => new Handle(handle);
        public bool IsValid => !IsNull && database.Find(handle) != null;
        public bool IsErased => !IsNull && database.Find(handle)?.IsErased == true;
        /// <summary>
        /// True only when the object itself is erased; AutoCAD also counts an object whose owner is
        /// erased.
        /// </summary>
        public bool IsEffectivelyErased => IsErased;
        public RXClass ObjectClass => IsNull || database.Find(handle) == null ? null : RXClass.GetClass(database.Find(handle).GetType());

        /// <summary>Opens the object through the database's top transaction (or directly when none is active).</summary>
        public DBObject GetObject(OpenMode mode) => GetObject(mode, false);
        public DBObject GetObject(OpenMode mode, bool openErased) => GetObject(mode, openErased, false);
        public DBObject GetObject(OpenMode mode, bool openErased, bool forceOpenOnLockedLayer)
        {
            if (IsNull) throw new Runtime.Exception(ErrorStatus.NullObjectId);
            var tr = database.TransactionManager.TopTransaction;
            // Without a top transaction this opens the object directly, whereas AutoCAD's
            // GetObject throws when no transaction is active.
            return tr != null ? tr.GetObject(this, mode, openErased, forceOpenOnLockedLayer) : database.Open(this, mode, openErased, forceOpenOnLockedLayer);
        }

        [Obsolete("Use Transaction.GetObject.")]
        public DBObject Open(OpenMode mode) => GetObject(mode);
        [Obsolete("Use Transaction.GetObject.")]
        public DBObject Open(OpenMode mode, bool openErased) => GetObject(mode, openErased);

        public bool Equals(ObjectId o) => (IsNull && o.IsNull) || (o.handle == handle && ReferenceEquals(o.database, database));
        public override bool Equals(object obj) => obj is ObjectId o && Equals(o);
        public override int GetHashCode() => IsNull ? 0 : handle.GetHashCode();
        public int CompareTo(ObjectId o) => handle.CompareTo(o.handle);
        public static bool operator ==(ObjectId a, ObjectId b) => a.Equals(b);
        public static bool operator !=(ObjectId a, ObjectId b) => !a.Equals(b);
        public static bool operator <(ObjectId a, ObjectId b) => a.handle < b.handle;
        public static bool operator >(ObjectId a, ObjectId b) => a.handle > b.handle;
        public override string ToString() => "(" + handle + ")";
    }
}
