// Part of the AutoCAD stand-in (stubs/AutoCAD): stands in for AutoCAD's .NET API, written from the project's callers.
using System.Collections.ObjectModel;

namespace Autodesk.Windows
{
    public class RibbonControl
    {
        private RibbonTab activeTab;
        public ObservableCollection<RibbonTab> Tabs { get; } = new();
        public RibbonTab ActiveTab
        {
            get => activeTab;
            set { if (activeTab != null) activeTab.IsActive = false; activeTab = value; if (value != null) value.IsActive = true; }
        }
        public RibbonTab FindTab(string id) => Tabs.FirstOrDefault(t => t.Id == id);
    }
}
