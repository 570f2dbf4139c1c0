// Part of the AutoCAD stand-in (stubs/AutoCAD): stands in for AutoCAD's .NET API, written from the project's callers.
namespace Autodesk.AutoCAD.DatabaseServices
{
    public class XrefGraphNode
    {
        internal XrefGraphNode(string name, ObjectId blockTableRecordId, Database database, XrefStatus status)
        {
            Name = name; BlockTableRecordId = blockTableRecordId; Database = database; XrefStatus = status;
        }
        public string Name { get; }
        public ObjectId BlockTableRecordId { get; }
        public Database Database { get; }
        public XrefStatus XrefStatus { get; }
        public bool IsNested => false;
    }
}
