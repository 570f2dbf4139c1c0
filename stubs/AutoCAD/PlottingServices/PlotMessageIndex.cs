// Part of the AutoCAD stand-in (stubs/AutoCAD): stands in for AutoCAD's .NET API, written from the project's callers.
namespace Autodesk.AutoCAD.PlottingServices
{
    public enum PlotMessageIndex
    {
        DialogTitle = 0,
        CancelJobButtonMessage = 1,
        CancelSheetButtonMessage = 2,
        SheetSetProgressCaption = 3,
        SheetProgressCaption = 4,
        Status = 5,
    }
}
