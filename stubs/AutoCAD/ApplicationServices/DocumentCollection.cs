// Part of the AutoCAD stand-in (stubs/AutoCAD): stands in for AutoCAD's .NET API, written from the project's callers.
using System.Collections;
using Autodesk.AutoCAD.DatabaseServices;

namespace Autodesk.AutoCAD.ApplicationServices
{
    /// <summary>The open documents and which one is active.</summary>
    public class DocumentCollection : IEnumerable
    {
        private readonly List<Document> documents = new();
        private Document active;
        private int untitled;

        public int Count => documents.Count;
        /// <summary>
        /// Always the active document in this stub, whereas AutoCAD's CurrentDocument can differ
        /// from MdiActiveDocument.
        /// </summary>
        public Document CurrentDocument => active;
        public bool IsApplicationContext { get; internal set; }

        public Document MdiActiveDocument
        {
            get => active;
            set
            {
                if (value != null && !documents.Contains(value)) throw new Runtime.Exception(Runtime.ErrorStatus.InvalidInput, "Not an open document.");
                if (active == value) return;
                active = value;
                if (value != null) DocumentActivated?.Invoke(this, new DocumentCollectionEventArgs(value));
            }
        }

        public event DocumentCollectionEventHandler DocumentActivated;
        public event DocumentCollectionEventHandler DocumentCreated;
        public event DocumentCollectionEventHandler DocumentToBeDestroyed;

        private Document Register(Database db, string name, bool readOnly)
        {
            var doc = new Document(this, db, name, readOnly);
            documents.Add(doc);
            DocumentCreated?.Invoke(this, new DocumentCollectionEventArgs(doc));
            MdiActiveDocument = doc;
            return doc;
        }

        /// <summary>Opens a drawing file of the stand-in's format; throws Runtime.Exception when it can't be read.</summary>
        public Document Open(string fileName) => Open(fileName, false);
        public Document Open(string fileName, bool forReadOnly) => Open(fileName, forReadOnly, null);
        public Document Open(string fileName, bool forReadOnly, string password)
        {
            var db = new Database(false, true);
            db.ReadDwgFile(fileName, FileShare.ReadWrite, false, password ?? "");
            return Register(db, db.Filename, forReadOnly);
        }

        /// <summary>A new drawing from a template file (a default drawing when the template can't be read).</summary>
        public Document Add(string templateFileName)
        {
            var db = new Database(true, false);
            if (!string.IsNullOrEmpty(templateFileName) && File.Exists(templateFileName))
            {
                try { db.ReadDwgFile(templateFileName, FileShare.Read, false, ""); } catch (Runtime.Exception) { db = new Database(true, false); }
            }
            return Register(db, "Drawing" + ++untitled + ".dwg", false);
        }

        /// <summary>
        /// Opens the file exactly as Open does, with no recovery step, unlike AutoCAD, which runs
        /// its drawing recovery on the file.
        /// </summary>
        public Document AppContextRecoverDocument(string fileName) => Open(fileName, false);
        public Document AppContextOpenDocument(string fileName) => Open(fileName, false);

        public void ExecuteInApplicationContext(ExecuteInApplicationContextCallback callback, object data)
        {
            var was = IsApplicationContext;
            IsApplicationContext = true;
            try { callback(data); } finally { IsApplicationContext = was; }
        }

        internal void Close(Document doc)
        {
            if (!documents.Contains(doc)) return;
            DocumentToBeDestroyed?.Invoke(this, new DocumentCollectionEventArgs(doc));
            documents.Remove(doc);
            if (active == doc) MdiActiveDocument = documents.LastOrDefault();
        }

        public IEnumerator GetEnumerator() => documents.ToList().GetEnumerator();
    }
}
