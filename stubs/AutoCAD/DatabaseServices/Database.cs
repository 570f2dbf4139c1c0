// Part of the AutoCAD stand-in (stubs/AutoCAD): stands in for AutoCAD's .NET API, written from the project's callers.
using System.Runtime.CompilerServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD.DatabaseServices
{
    /// <summary>
    /// In-memory drawing: an object store with increasing handles, its tables and dictionaries, header variables,
    /// and the stand-in's own file format for SaveAs/ReadDwgFile.
    /// </summary>
    public class Database : IDisposable
    {
        private const string FileMagic = "ACAD-STAND-IN-DRAWING-1";
        [NonSerialized] private Dictionary<long, DBObject> objects = new();
        [NonSerialized] private readonly TransactionManager transactionManager;
        [NonSerialized] private string filename = "";
        [NonSerialized] private string originalFileName = "";
        private long nextHandle = 1;
        private ObjectId blockTableId, layerTableId, textStyleTableId, viewportTableId, viewTableId, namedObjectsDictionaryId, clayer, textstyle, currentSpaceId;

        /// <summary>
        /// Both flags are ignored here: every database gets the default tables, layer 0, Standard
        /// style and the two layouts. In AutoCAD, passing false for buildDefaultDrawing gives an
        /// empty database that is meant to be filled by ReadDwgFile.
        /// </summary>
        public Database(bool buildDefaultDrawing, bool noDocument)
        {
            transactionManager = new TransactionManager(this);
            BuildDefaults();
        }

        public TransactionManager TransactionManager => transactionManager;
        public ObjectId BlockTableId => blockTableId;
        public ObjectId LayerTableId => layerTableId;
        public ObjectId TextStyleTableId => textStyleTableId;
        public ObjectId ViewportTableId => viewportTableId;
        public ObjectId ViewTableId => viewTableId;
        public ObjectId NamedObjectsDictionaryId => namedObjectsDictionaryId;
        public ObjectId LayoutDictionaryId => NodEntry("ACAD_LAYOUT");
        public ObjectId PlotSettingsDictionaryId => NodEntry("ACAD_PLOTSETTINGS");
        public ObjectId CurrentSpaceId { get => currentSpaceId; internal set => currentSpaceId = value; }
        public ObjectId Clayer { get => clayer; set => clayer = value; }
        public ObjectId Textstyle { get => textstyle; set => textstyle = value; }
        public UnitsValue Insunits { get; set; } = UnitsValue.Millimeters;
        public Point3d Ucsorg { get; set; } = Point3d.Origin;
        public Vector3d Ucsxdir { get; set; } = Vector3d.XAxis;
        public Vector3d Ucsydir { get; set; } = Vector3d.YAxis;
        public double Textsize { get; set; } = 2.5;
        public bool TileMode { get; set; } = true;
        public Handle Handseed => new Handle(nextHandle);
        public string Filename => filename;
        public string OriginalFileName => originalFileName;
        public SecurityParameters SecurityParameters => null;
        public bool IsDisposed { get; private set; }

        /// <summary>Lower corner of the model space entities' extents (1e20 when empty, as an empty drawing reports).</summary>
        public Point3d Extmin => ModelExtents()?.MinPoint ?? new Point3d(1e20, 1e20, 1e20);
        public Point3d Extmax => ModelExtents()?.MaxPoint ?? new Point3d(-1e20, -1e20, -1e20);

        private Extents3d? ModelExtents()
        {
            Extents3d? ext = null;
            var ms = (BlockTableRecord)Find(SymbolUtilityServices.GetBlockModelSpaceId(this).Handle.Value);
            foreach (ObjectId id in ms)
            {
                var b = ((Entity)Find(id.Handle.Value)).Bounds;
                if (b == null) continue;
                if (ext == null) ext = b; else { var e = ext.Value; e.AddExtents(b.Value); ext = e; }
            }
            return ext;
        }

        private void BuildDefaults()
        {
            blockTableId = AddObject(new BlockTable(), ObjectId.Null);
            layerTableId = AddObject(new LayerTable(), ObjectId.Null);
            textStyleTableId = AddObject(new TextStyleTable(), ObjectId.Null);
            viewportTableId = AddObject(new ViewportTable(), ObjectId.Null);
            viewTableId = AddObject(new ViewTable(), ObjectId.Null);
            var nod = new DBDictionary();
            namedObjectsDictionaryId = AddObject(nod, ObjectId.Null);
            clayer = Raw<LayerTable>(layerTableId).Add(new LayerTableRecord { Name = "0", Color = Colors.Color.FromColorIndex(Colors.ColorMethod.ByAci, 7) });
            textstyle = Raw<TextStyleTable>(textStyleTableId).Add(new TextStyleTableRecord { Name = "Standard" });
            Raw<ViewportTable>(viewportTableId).Add(new ViewportTableRecord { Name = "*Active" });
            var bt = Raw<BlockTable>(blockTableId);
            var ms = bt.Add(new BlockTableRecord { Name = BlockTableRecord.ModelSpace });
            var ps = bt.Add(new BlockTableRecord { Name = BlockTableRecord.PaperSpace });
            var layouts = new DBDictionary();
            nod.SetAt("ACAD_LAYOUT", layouts);
            nod.SetAt("ACAD_PLOTSETTINGS", new DBDictionary());
            new Layout { LayoutName = "Model", ModelType = true, TabOrder = 0 }.AddToLayoutDictionary(this, ms);
            new Layout { LayoutName = "Layout1", TabOrder = 1 }.AddToLayoutDictionary(this, ps);
            currentSpaceId = ms;
        }

        private ObjectId NodEntry(string key)
        {
            var nod = Raw<DBDictionary>(namedObjectsDictionaryId);
            return nod.Contains(key) ? nod.GetAt(key) : ObjectId.Null;
        }

        internal T Raw<T>(ObjectId id) where T : DBObject => (T)Find(id.Handle.Value);

        internal DBObject Find(long handle) => objects.TryGetValue(handle, out var o) ? o : null;

        internal IEnumerable<DBObject> AllObjects => objects.Values;

        internal DBObject Open(ObjectId id, OpenMode mode, bool openErased, bool forceOpenOnLockedLayer = false)
        {
            if (IsDisposed) throw new Runtime.Exception(ErrorStatus.NotApplicable, "The database is disposed.");
            var obj = Find(id.Handle.Value) ?? throw new Runtime.Exception(ErrorStatus.UnknownHandle, "Unknown object " + id);
            if (obj.erased && !openErased) throw new Runtime.Exception(ErrorStatus.WasErased, "The object is erased.");
            if (mode == OpenMode.ForWrite && !forceOpenOnLockedLayer && obj.OnLockedLayer) throw new Runtime.Exception(ErrorStatus.OnLockedLayer, "The object is on a locked layer.");
            obj.forcedOpen |= forceOpenOnLockedLayer;
            if (mode == OpenMode.ForWrite) obj.writeEnabled = true;
            return obj;
        }

        /// <summary>Opens an object through the top transaction when there is one, so that an abort undoes the change. These are the database's own edits, which a locked layer doesn't stop.</summary>
        internal T OpenTracked<T>(ObjectId id, bool write) where T : DBObject
        {
            var tr = transactionManager.TopTransaction;
            return (T)(tr != null ? tr.GetObject(id, write ? OpenMode.ForWrite : OpenMode.ForRead, false, true) : Open(id, write ? OpenMode.ForWrite : OpenMode.ForRead, false, true));
        }

        /// <summary>Gives the object the next handle and puts it in the store; the top transaction drops it on abort.</summary>
        internal ObjectId AddObject(DBObject obj, ObjectId owner)
        {
            if (obj.database != null) throw new Runtime.Exception(ErrorStatus.NotApplicable, "The object is already in a database.");
            var id = new ObjectId(this, nextHandle++);
            obj.database = this;
            obj.objectId = id;
            obj.ownerId = owner;
            obj.erased = false;
            objects[id.Handle.Value] = obj;
            transactionManager.TopTransaction?.RegisterNew(obj);
            obj.OnAdded(this);
            return id;
        }

        internal void Forget(DBObject obj)
        {
            if (obj.database != this) return;
            objects.Remove(obj.objectId.Handle.Value);
            obj.database = null;
            obj.objectId = ObjectId.Null;
        }

        internal void Replace(DBObject old, DBObject replacement)
        {
            var id = old.objectId;
            replacement.database = this;
            replacement.objectId = id;
            replacement.ownerId = old.ownerId;
            objects[id.Handle.Value] = replacement;
            old.database = null;
            old.objectId = ObjectId.Null;
            replacement.OnAdded(this);
        }

        public ObjectId GetObjectId(bool createIfNotFound, Handle objHandle, int identifier)
        {
            if (objects.ContainsKey(objHandle.Value)) return new ObjectId(this, objHandle.Value);
            throw new Runtime.Exception(ErrorStatus.UnknownHandle, "Unknown handle " + objHandle);
        }

        public bool TryGetObjectId(Handle objHandle, out ObjectId id)
        {
            id = objects.ContainsKey(objHandle.Value) ? new ObjectId(this, objHandle.Value) : ObjectId.Null;
            return !id.IsNull;
        }

        /// <summary>Keeps in the collection only the ids that nothing else in the drawing refers to.</summary>
        public void Purge(ObjectIdCollection ids)
        {
            var referenced = new HashSet<ObjectId>();
            foreach (var o in objects.Values.Where(o => !o.erased))
            {
                if (o is Entity e) { referenced.Add(e.LayerId); if (e is BlockReference br) referenced.Add(br.BlockTableRecord); }
                if (o is MText mt) referenced.Add(mt.TextStyleId);
                if (o is DBText t) referenced.Add(t.TextStyleId);
            }
            referenced.Add(clayer); referenced.Add(textstyle);
            foreach (var o in objects.Values.OfType<SymbolTableRecord>())
                if (o.Name == "0" || o.Name == "Standard" || o.Name.StartsWith("*", StringComparison.Ordinal)) referenced.Add(o.ObjectId);
            foreach (var id in ids.Cast<ObjectId>().Where(referenced.Contains).ToList()) ids.Remove(id);
        }

        /// <summary>
        /// Audit does nothing in this stub and finds no errors. AutoCAD checks the drawing's
        /// integrity and, when fixErrors is true, repairs what it finds.
        /// </summary>
        public void Audit(bool fixErrors, bool echo) { }

        public void SaveAs(string fileName, DwgVersion version) => SaveAs(fileName, false, version, null);

        public void SaveAs(string fileName, bool bBakAndRename, DwgVersion version, SecurityParameters security)
        {
            var full = Path.GetFullPath(fileName);
            Directory.CreateDirectory(Path.GetDirectoryName(full));
            using (var ms = new MemoryStream())
            {
                using (var w = new BinaryWriter(ms, System.Text.Encoding.UTF8, true))
                {
                    w.Write(FileMagic);
                    StateFiler.WriteFields(w, this);
                    var live = objects.Values.Where(o => !o.erased).OrderBy(o => o.objectId.Handle.Value).ToList();
                    w.Write(live.Count);
                    foreach (var o in live)
                    {
                        w.Write(o.objectId.Handle.Value);
                        w.Write(o.GetType().FullName);
                        var state = StateFiler.Save(o);
                        w.Write(state.Length);
                        w.Write(state);
                    }
                }
                File.WriteAllBytes(full, ms.ToArray());
            }
            filename = full;
            if (string.IsNullOrEmpty(originalFileName)) originalFileName = full;
        }

        /// <summary>
        /// Only files that SaveAs in this stub wrote can be read; anything else ends in
        /// DrawingFileCannotBeOpened. The open mode, sharing, code page flag and password are
        /// ignored, whereas AutoCAD reads real DWG files and honours them.
        /// </summary>
        public void ReadDwgFile(string fileName, FileOpenMode mode, bool allowCPConversion, string password) => Read(fileName);
        public void ReadDwgFile(string fileName, FileShare fileSharing, bool allowCPConversion, string password) => Read(fileName);

        /// <summary>ReadDwgFile reads the whole file at once, so no input file is left open here.</summary>
        public void CloseInput(bool closeFile) { }

        private void Read(string fileName)
        {
            var full = Path.GetFullPath(fileName);
            if (!File.Exists(full)) throw new Runtime.Exception(ErrorStatus.FileNotFound, "File not found: " + full);
            using var r = new BinaryReader(new MemoryStream(File.ReadAllBytes(full)));
            try
            {
                if (r.ReadString() != FileMagic) throw new InvalidDataException();
                ObjectId Resolve(long h) => new ObjectId(this, h);
                StateFiler.ReadFields(r, this, Resolve);
                var loaded = new Dictionary<long, DBObject>();
                int n = r.ReadInt32();
                for (int i = 0; i < n; i++)
                {
                    var handle = r.ReadInt64();
                    var type = typeof(Database).Assembly.GetType(r.ReadString(), true);
                    var obj = (DBObject)RuntimeHelpers.GetUninitializedObject(type);
                    StateFiler.Load(obj, r.ReadBytes(r.ReadInt32()), Resolve);
                    obj.database = this;
                    obj.objectId = new ObjectId(this, handle);
                    loaded[handle] = obj;
                }
                objects = loaded;
            }
            catch (System.Exception e) when (e is not Runtime.Exception)
            {
                throw new Runtime.Exception(ErrorStatus.DrawingFileCannotBeOpened, "Not a drawing of this stand-in: " + full);
            }
            filename = full;
            originalFileName = full;
            foreach (var b in objects.Values.OfType<BlockTableRecord>().Where(b => b.IsFromExternalReference && !b.erased).ToList()) b.ResolveXref();
        }

        /// <summary>Makes a block named blockName from the source database's model space.</summary>
        public ObjectId Insert(string blockName, Database dataBase, bool preserveSourceDatabase)
        {
            var bt = OpenTracked<BlockTable>(blockTableId, true);
            ObjectId btrId;
            if (bt.Has(blockName)) btrId = bt[blockName];
            else btrId = bt.Add(new BlockTableRecord { Name = blockName });
            var sourceMs = dataBase.Raw<BlockTableRecord>(SymbolUtilityServices.GetBlockModelSpaceId(dataBase));
            var ids = new ObjectIdCollection();
            foreach (ObjectId id in sourceMs) ids.Add(id);
            new Cloner(dataBase, this, new IdMapping(), DuplicateRecordCloning.Ignore).Clone(ids, btrId);
            return btrId;
        }

        public void WblockCloneObjects(ObjectIdCollection identifiers, ObjectId id, IdMapping mapping, DuplicateRecordCloning cloning, bool deferTranslation)
        {
            if (id.Database == null) throw new Runtime.Exception(ErrorStatus.NullObjectId);
            new Cloner(this, id.Database, mapping, cloning).Clone(identifiers, id);
        }

        public ObjectId AttachXref(string fileName, string blockName)
        {
            var bt = OpenTracked<BlockTable>(blockTableId, true);
            var btr = new BlockTableRecord { Name = blockName, PathName = fileName };
            btr.isXref = true;
            var id = bt.Add(btr);
            btr.ResolveXref();
            return id;
        }

        public void DetachXref(ObjectId xrefId)
        {
            var btr = OpenTracked<BlockTableRecord>(xrefId, true);
            foreach (ObjectId refId in btr.GetBlockReferenceIds(true, false)) OpenTracked<DBObject>(refId, true).Erase();
            btr.Erase();
        }

        public void ReloadXrefs(ObjectIdCollection xrefIds)
        {
            foreach (ObjectId id in xrefIds) { var b = OpenTracked<BlockTableRecord>(id, true); b.IsUnloaded = false; b.ResolveXref(); }
        }

        public void UnloadXrefs(ObjectIdCollection xrefIds)
        {
            foreach (ObjectId id in xrefIds) OpenTracked<BlockTableRecord>(id, true).IsUnloaded = true;
        }

        /// <summary>
        /// Both flags are ignored, so every external reference block that is not erased is resolved
        /// again on each call.
        /// </summary>
        public void ResolveXrefs(bool useThreadEngine, bool doNewOnly)
        {
            foreach (var b in objects.Values.OfType<BlockTableRecord>().Where(b => b.IsFromExternalReference && !b.erased)) b.ResolveXref();
        }

        public XrefGraph GetHostDwgXrefGraph(bool includeGhosts)
        {
            var nodes = new List<XrefGraphNode> { new XrefGraphNode(Path.GetFileNameWithoutExtension(filename), ObjectId.Null, this, XrefStatus.Resolved) };
            foreach (var b in objects.Values.OfType<BlockTableRecord>().Where(b => b.IsFromExternalReference && !b.erased).OrderBy(b => b.ObjectId.Handle.Value))
                nodes.Add(new XrefGraphNode(b.Name, b.ObjectId, b.XrefDatabase, b.XrefStatus));
            return new XrefGraph(nodes);
        }

        /// <summary>
        /// Dispose is empty here, so IsDisposed never becomes true and Open never throws for a
        /// disposed database. In AutoCAD, Dispose releases the drawing and IsDisposed then reports
        /// true.
        /// </summary>
        public void Dispose() { }
    }
}
