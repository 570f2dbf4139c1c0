// Part of the AutoCAD stand-in (stubs/AutoCAD): stands in for AutoCAD's .NET API, written from the project's callers.
namespace Autodesk.Windows
{
    /// <summary>Ribbon item shell: keeps what is set on it.</summary>
    public class RibbonItem
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Text { get; set; }
        public string Description { get; set; }
        public string KeyTip { get; set; }
        public System.Windows.Media.ImageSource Image { get; set; }
        public System.Windows.Media.ImageSource LargeImage { get; set; }
        public bool IsEnabled { get; set; } = true;
        public bool IsVisible { get; set; } = true;
        public bool ShowText { get; set; } = true;
        public bool ShowImage { get; set; } = true;
        public object ToolTip { get; set; }
        public RibbonItemSize Size { get; set; }
        public RibbonItemGroupLocation GroupLocation { get; set; }
        public System.Windows.Controls.Orientation Orientation { get; set; }
    }
}
