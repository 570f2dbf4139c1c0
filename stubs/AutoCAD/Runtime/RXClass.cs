// Part of the AutoCAD stand-in (stubs/AutoCAD): stands in for AutoCAD's .NET API, written from the project's callers.
using Autodesk.AutoCAD.DatabaseServices;

namespace Autodesk.AutoCAD.Runtime
{
    /// <summary>Runtime class of a database object: its .NET type and its DXF name.</summary>
    public sealed class RXClass
    {
        private static readonly Dictionary<Type, string> DxfNames = new()
        {
            [typeof(Polyline)] = "LWPOLYLINE", [typeof(Polyline2d)] = "POLYLINE", [typeof(Polyline3d)] = "POLYLINE",
            [typeof(DBText)] = "TEXT", [typeof(AttributeDefinition)] = "ATTDEF", [typeof(AttributeReference)] = "ATTRIB",
            [typeof(BlockReference)] = "INSERT", [typeof(RasterImage)] = "IMAGE", [typeof(PdfReference)] = "PDFUNDERLAY",
            [typeof(ProxyEntity)] = "ACAD_PROXY_ENTITY", [typeof(ProxyObject)] = "ACAD_PROXY_OBJECT", [typeof(DBDictionary)] = "DICTIONARY",
            [typeof(RotatedDimension)] = "DIMENSION", [typeof(RadialDimension)] = "DIMENSION", [typeof(Vertex2d)] = "VERTEX",
            [typeof(PolylineVertex3d)] = "VERTEX", [typeof(BlockTableRecord)] = "BLOCK_RECORD", [typeof(LayerTableRecord)] = "LAYER",
            [typeof(RasterImageDef)] = "IMAGEDEF", [typeof(PdfDefinition)] = "PDFDEFINITION",
        };

        private RXClass(Type type) { Type = type; }
        internal Type Type { get; }
        /// <summary>
        /// DBText gives AcDbDBText in this stub, where AutoCAD names it AcDbText.
        /// </summary>
        public string Name => "AcDb" + Type.Name;
        public string DxfName => DxfNames.TryGetValue(Type, out var n) ? n : Type.Name.ToUpperInvariant();
        public bool IsDerivedFrom(RXClass other) => other != null && other.Type.IsAssignableFrom(Type);
        public static RXClass GetClass(Type type) => new RXClass(type);
        public override bool Equals(object obj) => obj is RXClass c && c.Type == Type;
        public override int GetHashCode() => Type.GetHashCode();
    }
}
