// Part of the AutoCAD stand-in (stubs/AutoCAD): stands in for AutoCAD's .NET API, written from the project's callers.
using Autodesk.AutoCAD.ApplicationServices.Core;

namespace Autodesk.AutoCAD.DatabaseServices
{
    /// <summary>Layouts of the active document's drawing.</summary>
    public class LayoutManager
    {
        public static LayoutManager Current { get; } = new LayoutManager();

        /// <summary>
        /// Acts on the active document's database and throws when there is none, whereas AutoCAD's
        /// layout manager works on the working database, so a side database made the working
        /// database is not reached here.
        /// </summary>
        private static Database Db => Application.DocumentManager.MdiActiveDocument?.Database ?? throw new Runtime.Exception(Runtime.ErrorStatus.NotApplicable, "No active document.");
        private static DBDictionary Layouts(bool write) => Db.OpenTracked<DBDictionary>(Db.LayoutDictionaryId, write);

        public int LayoutCount => Layouts(false).Count;
        public bool LayoutExists(string name) => Layouts(false).Contains(name);
        public ObjectId GetLayoutId(string name) => Layouts(false).Contains(name) ? Layouts(false).GetAt(name) : ObjectId.Null;

        public string CurrentLayout
        {
            get
            {
                var db = Db;
                var btr = db.Find(db.CurrentSpaceId.Handle.Value) as BlockTableRecord;
                return (db.Find(btr?.LayoutId.Handle.Value ?? 0) as Layout)?.LayoutName ?? "Model";
            }
            set
            {
                var layout = Db.OpenTracked<Layout>(Layouts(false).GetAt(value), false);
                Db.CurrentSpaceId = layout.BlockTableRecordId;
                Db.TileMode = layout.ModelType;
            }
        }

        public ObjectId CreateLayout(string newName)
        {
            var db = Db;
            var bt = db.OpenTracked<BlockTable>(db.BlockTableId, true);
            int n = 0;
            while (bt.Has(BlockTableRecord.PaperSpace + n)) n++;
            var btrId = bt.Add(new BlockTableRecord { Name = BlockTableRecord.PaperSpace + n });
            return new Layout { LayoutName = newName }.AddToLayoutDictionary(db, btrId);
        }

        public void DeleteLayout(string delName)
        {
            var db = Db;
            var layout = db.OpenTracked<Layout>(Layouts(false).GetAt(delName), true);
            if (layout.ModelType) throw new Runtime.Exception(Runtime.ErrorStatus.NotApplicable, "The model layout cannot be deleted.");
            if (CurrentLayout.Equals(delName, StringComparison.OrdinalIgnoreCase)) CurrentLayout = "Model";
            var btr = db.OpenTracked<BlockTableRecord>(layout.BlockTableRecordId, true);
            foreach (var e in btr.Entities().ToList()) db.OpenTracked<Entity>(e.ObjectId, true).Erase();
            Layouts(true).Remove(layout.ObjectId);
            layout.Erase();
            if (!btr.Name.Equals(BlockTableRecord.PaperSpace, StringComparison.OrdinalIgnoreCase)) btr.Erase();
        }

        public void RenameLayout(string oldName, string newName)
        {
            var layout = Db.OpenTracked<Layout>(Layouts(false).GetAt(oldName), true);
            Layouts(true).SetName(oldName, newName);
            layout.LayoutName = newName;
        }
    }
}
