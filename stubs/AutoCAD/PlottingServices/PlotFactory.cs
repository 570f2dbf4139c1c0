// Part of the AutoCAD stand-in (stubs/AutoCAD): stands in for AutoCAD's .NET API, written from the project's callers.
namespace Autodesk.AutoCAD.PlottingServices
{
    public static class PlotFactory
    {
        public static ProcessPlotState ProcessPlotState { get; internal set; } = ProcessPlotState.NotPlotting;
        public static PlotEngine CreatePublishEngine() => new PlotEngine();
        public static PlotEngine CreatePreviewEngine(int flags) => new PlotEngine();
    }
}
