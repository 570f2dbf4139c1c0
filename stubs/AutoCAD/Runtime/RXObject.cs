// Part of the AutoCAD stand-in (stubs/AutoCAD): stands in for AutoCAD's .NET API, written from the project's callers.
namespace Autodesk.AutoCAD.Runtime
{
    public class RXObject
    {
        public static RXClass GetClass(Type type) => RXClass.GetClass(type);
    }
}
