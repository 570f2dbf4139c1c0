// Part of the AutoCAD stand-in (stubs/AutoCAD): stands in for AutoCAD's .NET API, written from the project's callers.
namespace Autodesk.AutoCAD.DatabaseServices
{
    public class TransactionManager
    {
        private readonly List<Transaction> stack = new();

        internal TransactionManager(Database database) { Database = database; }

        internal Database Database { get; }
        public Transaction TopTransaction => stack.Count == 0 ? null : stack[^1];
        public int NumberOfActiveTransactions => stack.Count;

        public Transaction StartTransaction()
        {
            var tr = new Transaction(this);
            stack.Add(tr);
            return tr;
        }

        public OpenCloseTransaction StartOpenCloseTransaction() => new OpenCloseTransaction();

        public DBObject GetObject(ObjectId id, OpenMode mode) => id.GetObject(mode);
        public DBObject GetObject(ObjectId id, OpenMode mode, bool openErased) => id.GetObject(mode, openErased);
        public void AddNewlyCreatedDBObject(DBObject obj, bool add) => TopTransaction?.AddNewlyCreatedDBObject(obj, add);

        /// <summary>Takes an ended transaction off the stack and returns the one below it, if any.</summary>
        internal Transaction Remove(Transaction tr)
        {
            int i = stack.LastIndexOf(tr);
            if (i < 0) return null;
            stack.RemoveAt(i);
            return i > 0 ? stack[i - 1] : null;
        }
    }
}
