// Part of the AutoCAD stand-in (stubs/AutoCAD): stands in for AutoCAD's .NET API, written from the project's callers.
using System.Text;

namespace Autodesk.AutoCAD.PlottingServices
{
    /// <summary>Plot engine shell: draws nothing; a document plotted to a file leaves a small PDF listing its pages.</summary>
    public class PlotEngine : IDisposable
    {
        private string fileName;
        private readonly List<string> pages = new();

        public bool IsBackgroundPackaging => false;

        public void BeginPlot(PlotProgressDialog plotProgressDialog, object parameters) => PlotFactory.ProcessPlotState = ProcessPlotState.ForegroundPlotting;

        public void BeginDocument(PlotInfo plotInfo, string documentName, object parameters, int copies, bool plotToFile, string fileName)
        {
            this.fileName = plotToFile ? fileName : null;
            pages.Clear();
            Write();
        }

        public void BeginPage(PlotPageInfo pageInfo, PlotInfo plotInfo, bool lastPage, object parameters) => pages.Add(plotInfo.Layout.ToString());
        public void BeginGenerateGraphics(object parameters) { }
        public void EndGenerateGraphics(object parameters) { }
        public void EndPage(object parameters) { }

        public void EndDocument(object parameters) => Write();

        private void Write()
        {
            if (string.IsNullOrEmpty(fileName)) return;
            var dir = Path.GetDirectoryName(Path.GetFullPath(fileName));
            Directory.CreateDirectory(dir);
            File.WriteAllText(fileName, "%PDF-1.4\n% stand-in plot: " + pages.Count + " page(s) " + string.Join(" ", pages) + "\n%%EOF\n", Encoding.ASCII);
        }

        public void EndPlot(object parameters) => PlotFactory.ProcessPlotState = ProcessPlotState.NotPlotting;
        public void Destroy() => PlotFactory.ProcessPlotState = ProcessPlotState.NotPlotting;
        public void Dispose() => Destroy();
    }
}
