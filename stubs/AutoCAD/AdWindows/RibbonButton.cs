// Part of the AutoCAD stand-in (stubs/AutoCAD): stands in for AutoCAD's .NET API, written from the project's callers.
using System.Windows.Input;

namespace Autodesk.Windows
{
    public class RibbonButton : RibbonItem
    {
        public ICommand CommandHandler { get; set; }
        public object CommandParameter { get; set; }
        public bool IsCheckable { get; set; }
        public bool IsChecked { get; set; }
    }
}
