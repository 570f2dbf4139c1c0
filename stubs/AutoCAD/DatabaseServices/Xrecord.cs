// Part of the AutoCAD stand-in (stubs/AutoCAD): stands in for AutoCAD's .NET API, written from the project's callers.
namespace Autodesk.AutoCAD.DatabaseServices
{
    /// <summary>Holds a result buffer exactly as it was set.</summary>
    public class Xrecord : DBObject
    {
        internal List<TypedValue> data = new();
        public ResultBuffer Data
        {
            get => new ResultBuffer(data.Select(Copy).ToArray());
            set => data = value == null ? new List<TypedValue>() : value.AsArray().Select(Copy).ToList();
        }
        private static TypedValue Copy(TypedValue v) => v.Value is byte[] b ? new TypedValue(v.TypeCode, b.Clone()) : v;
    }
}
