// Part of the AutoCAD stand-in (stubs/AutoCAD): stands in for AutoCAD's .NET API, written from the project's callers.
namespace Autodesk.AutoCAD.EditorInput
{
    public class PromptEntityOptions : PromptOptions
    {
        internal readonly List<(Type type, bool exactMatch)> allowed = new();
        public PromptEntityOptions(string message) : base(message) { }
        public string RejectMessage { get; private set; }
        public bool AllowNone { get; set; }
        public bool AllowObjectOnLockedLayer { get; set; }
        public void SetRejectMessage(string message) => RejectMessage = message;
        public void AddAllowedClass(Type type, bool match) => allowed.Add((type, match));
        public void RemoveAllowedClass(Type type) => allowed.RemoveAll(a => a.type == type);
    }
}
