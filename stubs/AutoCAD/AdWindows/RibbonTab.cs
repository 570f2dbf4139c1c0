// Part of the AutoCAD stand-in (stubs/AutoCAD): stands in for AutoCAD's .NET API, written from the project's callers.
using System.Collections.ObjectModel;

namespace Autodesk.Windows
{
    public class RibbonTab
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Title { get; set; }
        public bool IsVisible { get; set; } = true;
        public bool IsActive { get; set; }
        public ObservableCollection<RibbonPanel> Panels { get; } = new();
    }
}
