// Part of the AutoCAD stand-in (stubs/AutoCAD): stands in for AutoCAD's .NET API, written from the project's callers.
namespace Autodesk.Windows
{
    public static class ComponentManager
    {
        /// <summary>AutoCAD's ribbon, holding its Add-ins tab from the start.</summary>
        public static RibbonControl Ribbon { get; } = new RibbonControl { Tabs = { new RibbonTab { Id = "ACAD.RBN_00012112", Name = "Add-ins", Title = "Add-ins" } } };
    }
}
