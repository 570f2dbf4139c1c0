// Part of the AutoCAD stand-in (stubs/AutoCAD): stands in for AutoCAD's .NET API, written from the project's callers.
namespace Autodesk.AutoCAD.DatabaseServices
{
    /// <summary>A named sheet tied to the block that holds its entities.</summary>
    public class Layout : PlotSettings
    {
        public Layout() : base(false) { }
        public string LayoutName { get; set; } = "";
        public int TabOrder { get; set; }
        public bool TabSelected { get; set; }
        public ObjectId BlockTableRecordId { get; internal set; }

        /// <summary>Adds the layout to the drawing's layout dictionary and ties it to the block.</summary>
        public ObjectId AddToLayoutDictionary(Database towhichDb, ObjectId blockTableRecordId)
        {
            var dict = towhichDb.OpenTracked<DBDictionary>(towhichDb.LayoutDictionaryId, true);
            if (TabOrder == 0 && !ModelType) TabOrder = dict.Count;
            var id = dict.SetAt(LayoutName, this);
            BlockTableRecordId = blockTableRecordId;
            towhichDb.OpenTracked<BlockTableRecord>(blockTableRecordId, true).LayoutId = id;
            return id;
        }

        public ObjectIdCollection GetViewports()
        {
            var btr = database?.Find(BlockTableRecordId.Handle.Value) as BlockTableRecord;
            return new ObjectIdCollection(btr?.Entities().OfType<Viewport>().Select(v => v.ObjectId).ToArray() ?? Array.Empty<ObjectId>());
        }
    }
}
