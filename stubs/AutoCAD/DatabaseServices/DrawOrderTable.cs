// Part of the AutoCAD stand-in (stubs/AutoCAD): stands in for AutoCAD's .NET API, written from the project's callers.
namespace Autodesk.AutoCAD.DatabaseServices
{
    /// <summary>Draw order of a block's entities (first drawn first).</summary>
    public class DrawOrderTable : DBObject
    {
        internal List<ObjectId> order = new();

        private List<ObjectId> Full()
        {
            var btr = database?.Find(ownerId.Handle.Value) as BlockTableRecord;
            var all = btr == null ? new List<ObjectId>() : btr.Cast<ObjectId>().ToList();
            return order.Where(all.Contains).Concat(all.Where(id => !order.Contains(id))).ToList();
        }

        public ObjectIdCollection GetFullDrawOrder(byte honorSortentsMask) => new ObjectIdCollection(Full().ToArray());

        public void MoveToTop(ObjectIdCollection ids)
        {
            var full = Full().Where(id => !ids.Contains(id)).ToList();
            full.AddRange(ids.Cast<ObjectId>());
            order = full;
        }

        public void MoveToBottom(ObjectIdCollection ids)
        {
            var full = ids.Cast<ObjectId>().ToList();
            full.AddRange(Full().Where(id => !ids.Contains(id)));
            order = full;
        }
    }
}
