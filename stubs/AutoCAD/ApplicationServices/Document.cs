// Part of the AutoCAD stand-in (stubs/AutoCAD): stands in for AutoCAD's .NET API, written from the project's callers.
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;

namespace Autodesk.AutoCAD.ApplicationServices
{
    /// <summary>An open drawing: its database, editor and name (the file path).</summary>
    public class Document
    {
        private readonly DocumentCollection owner;

        internal Document(DocumentCollection owner, Database database, string name, bool isReadOnly)
        {
            this.owner = owner; Database = database; Name = name; IsReadOnly = isReadOnly;
            Editor = new Editor(this);
        }

        public Database Database { get; }
        public Editor Editor { get; }
        public string Name { get; internal set; }
        public bool IsReadOnly { get; }
        public bool IsNamedDrawing => File.Exists(Name);
        public bool IsActive => owner.MdiActiveDocument == this;
        public bool IsDisposed { get; private set; }
        public string CommandInProgress { get; internal set; } = "";
        /// <summary>Strings sent with SendStringToExecute, in order.</summary>
        public List<string> SentStrings { get; } = new();

        public event CommandEventHandler CommandWillStart;
        public event CommandEventHandler CommandEnded;
        public event EventHandler ImpliedSelectionChanged;
        public event EventHandler BeginDocumentClose;

        /// <summary>
        /// Both overloads ignore their arguments and lock nothing in this stub, since the returned
        /// lock's Dispose is empty; in AutoCAD the document stays locked until that lock is
        /// disposed.
        /// </summary>
        public DocumentLock LockDocument() => new DocumentLock();
        public DocumentLock LockDocument(DocumentLockMode lockMode, string globalCommandName, string localCommandName, bool promptIfFails) => new DocumentLock();

        /// <summary>
        /// Only appends the string to SentStrings and runs nothing; AutoCAD queues the string on
        /// the command line to run as typed input.
        /// </summary>
        public void SendStringToExecute(string command, bool activate, bool wrapUpInactiveDoc, bool echoCommand) => SentStrings.Add(command);

        internal void RaiseCommandWillStart(string name) { CommandInProgress = name; CommandWillStart?.Invoke(this, new CommandEventArgs(name)); }
        internal void RaiseCommandEnded(string name) { CommandEnded?.Invoke(this, new CommandEventArgs(name)); CommandInProgress = ""; }
        internal void RaiseImpliedSelectionChanged() => ImpliedSelectionChanged?.Invoke(this, EventArgs.Empty);

        internal void Close() { IsDisposed = true; owner.Close(this); }
    }
}
