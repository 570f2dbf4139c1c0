// Part of the AutoCAD stand-in (stubs/AutoCAD): stands in for AutoCAD's .NET API, written from the project's callers.
namespace Autodesk.Windows
{
    public class RibbonToolTip
    {
        public string Title { get; set; }
        public object Content { get; set; }
        public Uri HelpSource { get; set; }
        public string Command { get; set; }
    }
}
