// Part of the AutoCAD stand-in (stubs/AutoCAD): stands in for AutoCAD's .NET API, written from the project's callers.
using System.Collections;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD.DatabaseServices
{
    /// <summary>Named records, looked up without regard to case; enumerates the ids of the records not erased.</summary>
    public class SymbolTable : DBObject, IEnumerable
    {
        internal List<ObjectId> records = new();

        private SymbolTableRecord Lookup(string name) =>
            records.Select(id => database?.Find(id.Handle.Value) as SymbolTableRecord)
                .FirstOrDefault(r => r != null && !r.erased && string.Equals(r.Name, name, StringComparison.OrdinalIgnoreCase));

        public bool Has(string key) => Lookup(key) != null;
        public bool Has(ObjectId id) => records.Contains(id) && !id.IsErased;

        public ObjectId this[string key] => Lookup(key)?.ObjectId ?? throw new Runtime.Exception(ErrorStatus.KeyNotFound, "No record named " + key);

        public ObjectId Add(SymbolTableRecord value)
        {
            if (database == null) throw new Runtime.Exception(ErrorStatus.NotApplicable, "The table is not in a database.");
            // A block named with a leading '*' (anonymous or layout) gets the next free number instead of clashing.
            if (this is BlockTable && value.Name.StartsWith("*", StringComparison.Ordinal) && Has(value.Name))
            {
                var stem = value.Name.TrimEnd('0', '1', '2', '3', '4', '5', '6', '7', '8', '9');
                int n = 1;
                while (Has(stem + n)) n++;
                value.Name = stem + n;
            }
            if (Has(value.Name)) throw new Runtime.Exception(ErrorStatus.DuplicateKey, "Duplicate record name " + value.Name);
            database.TransactionManager.TopTransaction?.Track(this, true);
            var id = database.AddObject(value, ObjectId);
            records.Add(id);
            return id;
        }

        public IEnumerator<ObjectId> GetEnumerator() =>
            records.Where(id => database?.Find(id.Handle.Value) is { erased: false }).ToList().GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
