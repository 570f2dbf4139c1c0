// Part of the AutoCAD stand-in (stubs/AutoCAD): stands in for AutoCAD's .NET API, written from the project's callers.
namespace Autodesk.AutoCAD.DatabaseServices
{
    /// <summary>Node 0 is the host drawing, then one node per external reference.</summary>
    public class XrefGraph
    {
        private readonly List<XrefGraphNode> nodes;
        internal XrefGraph(List<XrefGraphNode> nodes) { this.nodes = nodes; }
        public int NumNodes => nodes.Count;
        public XrefGraphNode GetXrefNode(int index) => nodes[index];
        public XrefGraphNode HostDrawing => nodes[0];
    }
}
