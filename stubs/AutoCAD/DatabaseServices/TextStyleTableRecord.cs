// Part of the AutoCAD stand-in (stubs/AutoCAD): stands in for AutoCAD's .NET API, written from the project's callers.
namespace Autodesk.AutoCAD.DatabaseServices
{
    public class TextStyleTableRecord : SymbolTableRecord
    {
        /// <summary>Fixed text height of the style; 0 lets each text choose its own.</summary>
        public double TextSize { get; set; }
        public string FileName { get; set; } = "txt";
        public double XScale { get; set; } = 1;
        public double ObliquingAngle { get; set; }
    }
}
