// Part of the AutoCAD stand-in (stubs/AutoCAD): stands in for AutoCAD's .NET API, written from the project's callers.
namespace Autodesk.AutoCAD.DatabaseServices
{
    public class DynamicBlockReferenceProperty
    {
        public DynamicBlockReferenceProperty(string propertyName, object value, bool readOnly = false) { PropertyName = propertyName; Value = value; ReadOnly = readOnly; }
        public string PropertyName { get; }
        public object Value { get; set; }
        public bool ReadOnly { get; }
        public string Description { get; set; } = "";
        public bool Show { get; set; } = true;
    }
}
