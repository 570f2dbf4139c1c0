// Part of the AutoCAD stand-in (stubs/AutoCAD): stands in for AutoCAD's .NET API, written from the project's callers.
using System.Runtime.CompilerServices;

namespace Autodesk.AutoCAD.DatabaseServices
{
    /// <summary>
    /// Deep copy of objects (with everything they own) from one database into an owner of another. References to
    /// symbol table records (layers, text styles, blocks) and to image/underlay definitions are matched by name in
    /// the target, or copied there when missing.
    /// </summary>
    internal sealed class Cloner
    {
        private readonly Database source, target;
        private readonly IdMapping mapping;
        private readonly DuplicateRecordCloning cloning;
        private readonly string symbolPrefix;

        /// <param name="symbolPrefix">Prefix of the symbol records copied along (as "XREF|" for an external reference's layers).</param>
        internal Cloner(Database source, Database target, IdMapping mapping, DuplicateRecordCloning cloning, string symbolPrefix = null)
        {
            this.source = source; this.target = target; this.mapping = mapping; this.cloning = cloning; this.symbolPrefix = symbolPrefix;
            mapping.OriginalDatabase = source;
            mapping.DestinationDatabase = target;
        }

        internal void Clone(ObjectIdCollection ids, ObjectId ownerId)
        {
            var owner = target.OpenTracked<DBObject>(ownerId, true);
            foreach (ObjectId id in ids)
            {
                if (mapping.Contains(id)) continue;
                var src = source.Find(id.Handle.Value);
                if (src == null || src.erased) continue;
                if (src is SymbolTableRecord rec && owner is SymbolTable table && table.Has(TargetName(rec)))
                {
                    var existing = table[TargetName(rec)];
                    // Only block records are replaced here. Any other record, and every mode other
                    // than Replace, maps onto the existing record. That includes MangleName, which
                    // in AutoCAD copies the record under a mangled name.
                    if (cloning == DuplicateRecordCloning.Replace && rec is BlockTableRecord && existing.Database == target)
                    {
                        var btr = target.OpenTracked<BlockTableRecord>(existing, true);
                        foreach (ObjectId e in btr) target.OpenTracked<DBObject>(e, true).Erase();
                        mapping.Add(new IdPair(id, existing, true));
                        var children = new ObjectIdCollection();
                        foreach (ObjectId e in (BlockTableRecord)src) children.Add(e);
                        Clone(children, existing);
                    }
                    else mapping.Add(new IdPair(id, existing, false));
                    continue;
                }
                var key = source.Find(src.ownerId.Handle.Value) is DBDictionary d ? d.KeyOf(id) : null;
                CloneInto(src, owner, key);
            }
        }

        /// <summary>Copies one object and all it owns, then appends it to the owner.</summary>
        private ObjectId CloneInto(DBObject src, DBObject owner, string key)
        {
            var set = new List<DBObject> { src };
            for (int i = 0; i < set.Count; i++)
                set.AddRange(source.AllObjects.Where(o => !o.erased && o.ownerId == set[i].ObjectId && !set.Contains(o)));
            var copies = new List<DBObject>();
            foreach (var o in set)
            {
                var copy = (DBObject)RuntimeHelpers.GetUninitializedObject(o.GetType());
                mapping.Add(new IdPair(o.ObjectId, ObjectId.Null, true));
                copies.Add(copy);
            }
            // The root goes to the owner; owned objects are added first with a provisional owner, then remapped.
            var rootState = StateFiler.Save(src);
            var states = set.Select(StateFiler.Save).ToList();
            var newIds = new List<ObjectId>();
            for (int i = 0; i < set.Count; i++)
            {
                var copy = copies[i];
                StateFiler.Load(copy, states[i], h => ObjectId.Null);
                copy.erased = false;
                newIds.Add(ObjectId.Null);
            }
            if (copies[0] is SymbolTableRecord named) named.Name = TargetName((SymbolTableRecord)src);
            newIds[0] = owner switch
            {
                BlockTableRecord btr when copies[0] is Entity e => btr.AppendEntity(e),
                SymbolTable table when copies[0] is SymbolTableRecord r => table.Add(r),
                DBDictionary dict => dict.SetAt(key ?? copies[0].GetType().Name + copies[0].GetHashCode(), copies[0]),
                _ => throw new Runtime.Exception(Runtime.ErrorStatus.NotApplicable, "Cannot clone into " + owner.GetType().Name),
            };
            mapping.Add(new IdPair(set[0].ObjectId, newIds[0], true));
            for (int i = 1; i < set.Count; i++)
            {
                newIds[i] = target.AddObject(copies[i], newIds[0]);
                mapping.Add(new IdPair(set[i].ObjectId, newIds[i], true));
            }
            for (int i = 0; i < set.Count; i++)
            {
                var keepOwner = copies[i].ownerId;
                var keepLayer = (copies[i] as Entity)?.layerId;
                StateFiler.Load(copies[i], states[i], Resolve);
                copies[i].erased = false;
                if (i == 0) copies[i].ownerId = keepOwner;
                if (i == 0 && copies[0] is SymbolTableRecord renamed) renamed.Name = TargetName((SymbolTableRecord)src);
                if (copies[i] is Entity ce && ce.layerId.IsNull && keepLayer.HasValue) ce.layerId = keepLayer.Value;
            }
            return newIds[0];
        }

        private ObjectId Resolve(long handle)
        {
            var srcId = new ObjectId(source, handle);
            if (mapping.Contains(srcId)) return mapping[srcId].Value;
            var src = source.Find(handle);
            if (src == null) return ObjectId.Null;
            if (handle == source.NamedObjectsDictionaryId.Handle.Value) return target.NamedObjectsDictionaryId;
            if (src is SymbolTable) return TableOf(src.GetType());
            if (src is SymbolTableRecord rec && source.Find(rec.ownerId.Handle.Value) is SymbolTable)
            {
                var tableId = TableOf(source.Find(rec.ownerId.Handle.Value).GetType());
                var table = target.Raw<SymbolTable>(tableId);
                if (table.Has(TargetName(rec))) return table[TargetName(rec)];
                Clone(new ObjectIdCollection(new[] { srcId }), tableId);
                return mapping[srcId].Value;
            }
            if ((src is RasterImageDef || src is UnderlayDefinition || src is DBDictionary) && source.Find(src.ownerId.Handle.Value) is DBDictionary d)
            {
                var key = d.KeyOf(srcId);
                var targetDictId = Resolve(d.ObjectId.Handle.Value);
                if (targetDictId.IsNull) return ObjectId.Null;
                var targetDict = target.OpenTracked<DBDictionary>(targetDictId, true);
                if (targetDict.Contains(key)) return targetDict.GetAt(key);
                return CloneInto(src, targetDict, key);
            }
            return ObjectId.Null;
        }

        private string TargetName(SymbolTableRecord rec) =>
            symbolPrefix == null || rec.Name == "0" || rec.Name.StartsWith("*", StringComparison.Ordinal) ? rec.Name : symbolPrefix + rec.Name;

        private ObjectId TableOf(Type t) =>
            t == typeof(BlockTable) ? target.BlockTableId : t == typeof(LayerTable) ? target.LayerTableId :
            t == typeof(TextStyleTable) ? target.TextStyleTableId : t == typeof(ViewportTable) ? target.ViewportTableId : target.ViewTableId;
    }
}
