// Part of the AutoCAD stand-in (stubs/AutoCAD): stands in for AutoCAD's .NET API, written from the project's callers.
namespace Autodesk.AutoCAD.PlottingServices
{
    /// <summary>Plot progress window shell: keeps what is set on it.</summary>
    public class PlotProgressDialog : IDisposable
    {
        private readonly Dictionary<PlotMessageIndex, string> messages = new();
        public PlotProgressDialog(bool isPreview, int numberOfSheets, bool showCancelSheetButton) { NumberOfSheets = numberOfSheets; }
        public int NumberOfSheets { get; }
        public void set_PlotMsgString(PlotMessageIndex index, string value) => messages[index] = value;
        public string get_PlotMsgString(PlotMessageIndex index) => messages.TryGetValue(index, out var s) ? s : "";
        public int LowerPlotProgressRange { get; set; }
        public int UpperPlotProgressRange { get; set; }
        public int PlotProgressPos { get; set; }
        public int LowerSheetProgressRange { get; set; }
        public int UpperSheetProgressRange { get; set; }
        public int SheetProgressPos { get; set; }
        public string StatusMsgString { get; set; }
        public bool IsVisible { get; set; }
        public bool IsPlotCancelled => false;
        public bool IsSheetCancelled => false;
        public void OnBeginPlot() { }
        public void OnEndPlot() { }
        public void OnBeginSheet() { }
        public void OnEndSheet() { }
        public void Dispose() { }
    }
}
