// Part of the AutoCAD stand-in (stubs/AutoCAD): stands in for AutoCAD's .NET API, written from the project's callers.
using System.Collections.ObjectModel;

namespace Autodesk.Windows
{
    public class RibbonPanelSource
    {
        public string Id { get; set; }
        public string Title { get; set; }
        public string Name { get; set; }
        public ObservableCollection<RibbonItem> Items { get; } = new();
    }
}
