// Part of the AutoCAD stand-in (stubs/AutoCAD): stands in for AutoCAD's .NET API, written from the project's callers.
using System.Collections;

namespace Autodesk.AutoCAD.DatabaseServices
{
    /// <summary>Source id → clone id pairs filled by a clone between databases.</summary>
    public class IdMapping : IEnumerable<IdPair>, IDisposable
    {
        private readonly Dictionary<ObjectId, IdPair> pairs = new();
        public IdPair this[ObjectId key] => pairs.TryGetValue(key, out var p) ? p : throw new Runtime.Exception(Runtime.ErrorStatus.KeyNotFound);
        public bool Contains(ObjectId key) => pairs.ContainsKey(key);
        public void Add(IdPair pair) => pairs[pair.Key] = pair;
        public Database OriginalDatabase { get; internal set; }
        public Database DestinationDatabase { get; internal set; }
        public IEnumerator<IdPair> GetEnumerator() => pairs.Values.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
        public void Dispose() { }
    }
}
