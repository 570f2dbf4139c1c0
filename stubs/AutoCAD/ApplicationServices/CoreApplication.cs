// Part of the AutoCAD stand-in (stubs/AutoCAD): stands in for AutoCAD's .NET API, written from the project's callers.
namespace Autodesk.AutoCAD.ApplicationServices.Core
{
    /// <summary>The host application: its documents, system variables and Idle event (shared with ApplicationServices.Application).</summary>
    public static class Application
    {
        private static readonly Dictionary<string, object> Variables = new(StringComparer.OrdinalIgnoreCase)
        {
            ["VIEWSIZE"] = 100.0, ["IMAGEFRAME"] = (short)1, ["BACKGROUNDPLOT"] = (short)2, ["COLORTHEME"] = (short)0,
            ["FILEDIA"] = (short)1, ["CMDECHO"] = (short)1, ["PICKFIRST"] = (short)1, ["LWDISPLAY"] = (short)0,
        };

        public static DocumentCollection DocumentManager { get; } = new DocumentCollection();
        public static Version Version { get; } = new Version(25, 0);
        public static event EventHandler Idle;
        public static event SystemVariableChangedEventHandler SystemVariableChanged;

        public static object GetSystemVariable(string name) =>
            Variables.TryGetValue(name, out var v) ? v : throw new Runtime.Exception(Runtime.ErrorStatus.InvalidInput, "Unknown system variable " + name);

        /// <summary>Sets a system variable, keeping the type of its current value.</summary>
        public static void SetSystemVariable(string name, object value)
        {
            var changed = !Variables.TryGetValue(name, out var old) || !Equals(old, value);
            Variables[name] = old != null && value is IConvertible ? Convert.ChangeType(value, old.GetType()) : value;
            SystemVariableChanged?.Invoke(null, new SystemVariableChangedEventArgs(name, changed));
        }

        /// <summary>What the host does when it has nothing to do.</summary>
        public static void RaiseIdle() => Idle?.Invoke(null, EventArgs.Empty);
    }
}
