// Part of the AutoCAD stand-in (stubs/AutoCAD): stands in for AutoCAD's .NET API, written from the project's callers.
using System.Collections;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.DatabaseServices
{
    /// <summary>A block: its entities in insertion order; also a layout's space or an external reference.</summary>
    public class BlockTableRecord : SymbolTableRecord, IEnumerable
    {
        public const string ModelSpace = "*Model_Space";
        public const string PaperSpace = "*Paper_Space";
        internal List<ObjectId> entities = new();
        internal bool isXref;
        internal ObjectId drawOrderTableId;
        /// <summary>Dynamic properties of the block (with their default values), which each new reference of it gets.</summary>
        internal List<DynamicBlockReferenceProperty> dynamicProperties = new();
        [NonSerialized] private Database xrefDatabase;

        public Point3d Origin { get; set; }
        public string PathName { get; set; } = "";
        public string Comments { get; set; } = "";
        public ObjectId LayoutId { get; set; }
        public bool IsLayout => !LayoutId.IsNull || Name.StartsWith("*Model_Space", StringComparison.OrdinalIgnoreCase) || Name.StartsWith("*Paper_Space", StringComparison.OrdinalIgnoreCase);
        public bool IsAnonymous => Name.StartsWith("*", StringComparison.Ordinal) && !IsLayout;
        public bool IsFromExternalReference => isXref;
        public bool IsUnloaded { get; set; }
        public bool IsResolved => isXref && !IsUnloaded && xrefDatabase != null;
        public XrefStatus XrefStatus => !isXref ? XrefStatus.NotAnXref : IsUnloaded ? XrefStatus.Unloaded : xrefDatabase != null ? XrefStatus.Resolved : XrefStatus.FileNotFound;
        internal Database XrefDatabase => IsResolved ? xrefDatabase : null;
        public Database GetXrefDatabase(bool incrementUnloadCount) => XrefDatabase;
        public bool HasAttributeDefinitions => Entities().Any(e => e is AttributeDefinition);
        public bool IsDynamicBlock => dynamicProperties?.Count > 0;

        [ThreadStatic] private static int resolveDepth;

        /// <summary>
        /// Loads the referenced drawing when its file can be read (relative paths against the host drawing's folder)
        /// and makes its model space this block's content, its layers named "BLOCK|LAYER".
        /// </summary>
        internal void ResolveXref()
        {
            xrefDatabase = null;
            if (!isXref || database == null) return;
            var tr = database.TransactionManager.TopTransaction;
            foreach (var e in Entities().ToList()) { tr?.Track(e, true); e.erased = true; }
            if (IsUnloaded || string.IsNullOrEmpty(PathName) || resolveDepth > 8) return;
            var path = PathName;
            if (!Path.IsPathRooted(path) && !string.IsNullOrEmpty(database.Filename)) path = Path.Combine(Path.GetDirectoryName(database.Filename), path);
            if (!File.Exists(path)) return;
            resolveDepth++;
            try
            {
                var db = new Database(false, true);
                db.ReadDwgFile(path, FileShare.Read, false, "");
                var ids = new ObjectIdCollection();
                foreach (ObjectId id in db.Raw<BlockTableRecord>(SymbolUtilityServices.GetBlockModelSpaceId(db))) ids.Add(id);
                new Cloner(db, database, new IdMapping(), DuplicateRecordCloning.Ignore, Name + "|").Clone(ids, ObjectId);
                xrefDatabase = db;
            }
            catch (Runtime.Exception) { }
            finally { resolveDepth--; }
        }

        internal IEnumerable<Entity> Entities() => entities.Select(id => database?.Find(id.Handle.Value) as Entity).Where(e => e is { erased: false });

        public ObjectId AppendEntity(Entity entity)
        {
            if (database == null) throw new Runtime.Exception(Runtime.ErrorStatus.NotApplicable, "The block is not in a database.");
            database.TransactionManager.TopTransaction?.Track(this, true);
            var id = database.AddObject(entity, ObjectId);
            entities.Add(id);
            return id;
        }

        public ObjectIdCollection GetBlockReferenceIds(bool directOnly, bool forceValidity) =>
            new ObjectIdCollection(database.AllObjects.OfType<BlockReference>().Where(b => !b.erased && b.BlockTableRecord == ObjectId).Select(b => b.ObjectId).OrderBy(i => i.Handle.Value).ToArray());

        /// <summary>
        /// Always empty in this stub, unlike AutoCAD, which returns the anonymous blocks made from
        /// this dynamic block.
        /// </summary>
        public ObjectIdCollection GetAnonymousBlockIds() => new ObjectIdCollection();

        public ObjectId DrawOrderTableId
        {
            get
            {
                if (drawOrderTableId.IsNull && database != null)
                {
                    database.TransactionManager.TopTransaction?.Track(this, true);
                    drawOrderTableId = database.AddObject(new DrawOrderTable(), ObjectId);
                }
                return drawOrderTableId;
            }
        }

        /// <summary>The entities there were when the walk began, less those erased before it reaches them.</summary>
        public IEnumerator<ObjectId> GetEnumerator()
        {
            foreach (var id in entities.ToList())
                if (database?.Find(id.Handle.Value) is Entity { erased: false }) yield return id;
        }
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
