// Part of the AutoCAD stand-in (stubs/AutoCAD): stands in for AutoCAD's .NET API, written from the project's callers.
namespace Autodesk.AutoCAD.ApplicationServices
{
    public class SystemVariableChangedEventArgs : EventArgs
    {
        public SystemVariableChangedEventArgs(string name, bool changed) { Name = name; Changed = changed; }
        public string Name { get; }
        public bool Changed { get; }
    }
}
