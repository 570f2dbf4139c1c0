// Part of the AutoCAD stand-in (stubs/AutoCAD): stands in for AutoCAD's .NET API, written from the project's callers.
namespace Autodesk.AutoCAD.Windows
{
    public class Window
    {
        public enum State
        {
            Normal = 0,
            Minimized = 1,
            Maximized = 2,
            Hidden = 3,
        }
    }
}
