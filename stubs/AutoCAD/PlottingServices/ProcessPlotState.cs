// Part of the AutoCAD stand-in (stubs/AutoCAD): stands in for AutoCAD's .NET API, written from the project's callers.
namespace Autodesk.AutoCAD.PlottingServices
{
    public enum ProcessPlotState
    {
        NotPlotting = 0,
        ForegroundPlotting = 1,
        BackgroundPlotting = 2,
    }
}
