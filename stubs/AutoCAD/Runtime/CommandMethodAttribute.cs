// Part of the AutoCAD stand-in (stubs/AutoCAD): stands in for AutoCAD's .NET API, written from the project's callers.
namespace Autodesk.AutoCAD.Runtime
{
    /// <summary>Marks a method as the command that runs for a typed command name.</summary>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public sealed class CommandMethodAttribute : Attribute
    {
        public CommandMethodAttribute(string globalName) : this(null, globalName, CommandFlags.Modal) { }
        public CommandMethodAttribute(string groupName, string globalName, CommandFlags flags)
        {
            GroupName = groupName; GlobalName = globalName; Flags = flags;
        }
        public string GroupName { get; }
        public string GlobalName { get; }
        public CommandFlags Flags { get; }
    }
}
