// Part of the AutoCAD stand-in (stubs/AutoCAD): stands in for AutoCAD's .NET API, written from the project's callers.
using Autodesk.AutoCAD.Colors;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public class LayerTableRecord : SymbolTableRecord
    {
        public bool IsOff { get; set; }
        public bool IsFrozen { get; set; }
        public bool IsPlottable { get; set; } = true;
        public bool IsLocked { get; set; }
        public bool IsReconciled { get; set; } = true;
        public bool IsHidden { get; set; }
        public string Description { get; set; } = "";
        public Color Color { get; set; } = Color.FromColorIndex(ColorMethod.ByAci, 7);
        public Transparency Transparency { get; set; } = new Transparency(255);
        public LineWeight LineWeight { get; set; } = LineWeight.ByLineWeightDefault;
    }
}
