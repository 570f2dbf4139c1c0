// Part of the AutoCAD stand-in (stubs/AutoCAD): stands in for AutoCAD's .NET API, written from the project's callers.
namespace Autodesk.Windows
{
    public class RibbonPanel
    {
        public RibbonPanelSource Source { get; set; }
        public bool IsVisible { get; set; } = true;
        public bool IsEnabled { get; set; } = true;
    }
}
