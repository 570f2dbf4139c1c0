// Part of the AutoCAD stand-in (stubs/AutoCAD): stands in for AutoCAD's .NET API, written from the project's callers.
namespace Autodesk.AutoCAD.DatabaseServices
{
    /// <summary>A DXF group code with its value.</summary>
    public struct TypedValue : IEquatable<TypedValue>
    {
        public TypedValue(int typeCode) : this(typeCode, null) { }
        public TypedValue(int typeCode, object value) { TypeCode = (short)typeCode; Value = value; }
        public short TypeCode { get; }
        public object Value { get; }
        public bool Equals(TypedValue o) => o.TypeCode == TypeCode && Equals(o.Value, Value);
        public override bool Equals(object obj) => obj is TypedValue t && Equals(t);
        public override int GetHashCode() => HashCode.Combine(TypeCode, Value);
        public override string ToString() => "(" + TypeCode + "," + Value + ")";
    }
}
