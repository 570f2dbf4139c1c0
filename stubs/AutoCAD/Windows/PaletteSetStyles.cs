// Part of the AutoCAD stand-in (stubs/AutoCAD): stands in for AutoCAD's .NET API, written from the project's callers.
namespace Autodesk.AutoCAD.Windows
{
    [Flags]
    public enum PaletteSetStyles
    {
        ShowPropertiesMenu = 16,
        ShowAutoHideButton = 32,
        ShowCloseButton = 8,
        NameEditable = 64,
        ShowTabForSingle = 128,
        UsePaletteNameAsTitleForSingle = 256,
        Snappable = 512,
    }
}
