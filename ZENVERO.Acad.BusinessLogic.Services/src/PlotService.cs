/*
 * Plots AutoCAD layouts through the publish engine, one PDF file per layout, while showing a
 * progress dialog. Each Run overload does nothing if another plot is running. Otherwise it calls
 * InitializePlot to begin the job and PlotLayout once per layout, then ends the plot and destroys
 * the engine. The IExport object prepares the drawing for each zone or sector, supplies the layout
 * to plot, and gets a PostExport call once the sheets are done. _sheetCount is state shared by
 * both overloads: each Run resets it and each plotted sheet advances it.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.PlottingServices;
using ZENVERO.Acad.BusinessLogic.Services.Interfaces;
using ZENVERO.Acad.Utils.Export;
using ZENVERO.BusinessLogic.Services;
using ZENVERO.BusinessLogic.Services.Interfaces;
using ZENVERO.Models.Models;
using System.Runtime.CompilerServices;

namespace ZENVERO.Acad.BusinessLogic.Services;

//https://forums.autodesk.com/t5/net/programmatically-plot-3-dwg-layouts-to-a-single-pdf/td-p/8846184
public class PlotService : IPlotService
{
    private readonly IFC1Logger _fc1Logger;
    /// <summary>
    /// Sheet position shown by the dialog; it is set to 1 at the start of a Run and raised by one
    /// after each sheet, so after two sheets it holds 3.
    /// </summary>
    private int _sheetCount;

    public PlotService(IFC1Logger fC1Logger)
    {
        _fc1Logger = fC1Logger;
    }

    public void Run(Zoning zoning, IExport export, string exportPath, bool withSector, List<Zone>? filter = null)
    {
        _fc1Logger.Information(FC1LoggerForWhat.Acad, "PlotService/Run for " + zoning.Id + " to " + exportPath);
        // The whole job runs inside a VariableKeeper for the BACKGROUNDPLOT system variable with
        // the value 0, disposed when the job ends.
        using (new VariableKeeper("BACKGROUNDPLOT", 0))
        {
            //https://forums.autodesk.com/t5/net/validation-failed-for-category-plotdevice/td-p/6676973
            var plotInfo = new PlotInfo();
            var validator = new PlotInfoValidator();
            // Dialog range: without a filter it is every zone plus the sector, so 4 zones give 5;
            // with a filter it is the filter's count.
            var nbPlot = filter == null ? zoning.Zones.Count + 1 /*sector*/ : filter.Count;

            // If a plot is already in progress, nothing is plotted and no file is written.
            if (PlotFactory.ProcessPlotState != ProcessPlotState.NotPlotting) return;
            using (var plotEngine = PlotFactory.CreatePublishEngine())
            {
                using (var progressDialog = new PlotProgressDialog(false, nbPlot, true))
                {
                    _sheetCount = 1;
                    InitializePlot(progressDialog, plotEngine, nbPlot);

                    foreach (var zone in zoning.Zones)
                    {
                        // Zones are matched to the filter by Id, so only listed zones are
                        // processed and plotted, in the order of zoning.Zones rather than the
                        // order of the filter.
                        if (filter == null || filter.Any(z => z.Id == zone.Id))
                        {
                            //Make change
                            export.ZoneProcess(zone);
                            var layout = export.GetLayout(zone)!;
                            // Each zone gets its own PDF named after its Id; the sector's PDF
                            // below is named after the zoning's Id.
                            var path = Path.Combine(exportPath, $"{zone.Id}.pdf");
                            PlotLayout(layout!, plotInfo, validator, plotEngine, path, progressDialog);
                        }
                    }

                    if (withSector)
                    {
                        export.SectorProcess(zoning.Sector);
                        var layout = export.GetLayout(zoning.Sector)!;
                        var path = Path.Combine(exportPath, zoning.Id + ".pdf");
                        PlotLayout(layout!, plotInfo, validator, plotEngine, path, progressDialog);
                    }

                    export.PostExport();
                    progressDialog.OnEndPlot();
                    plotEngine.EndPlot(null);
                }

                // The plot is ended on the engine while the dialog is still alive and before
                // the engine is destroyed.
                plotEngine.Destroy();
            }

            validator.Dispose();
            plotInfo.Dispose();
        }
    }

    public void Run(Zoning zoning, IExport export , string exportPath, ObjectId layoutId)
    {
        _fc1Logger.Information(FC1LoggerForWhat.Acad, "PlotService/Run for " + zoning.Id + " to " + exportPath);
        using (new VariableKeeper("BACKGROUNDPLOT", 0))
        {
            var plotInfo = new PlotInfo();
            var validator = new PlotInfoValidator();
            const int nbPlot = 1;

            if (PlotFactory.ProcessPlotState != ProcessPlotState.NotPlotting) return;
            using (var plotEngine = PlotFactory.CreatePublishEngine())
            using (var progressDialog = new PlotProgressDialog(false, nbPlot, true))
            {
                _sheetCount = 1;
                InitializePlot(progressDialog, plotEngine, nbPlot);

                // Only the layout with the given id is plotted, with no zone or sector processing
                // first, and the PDF is named from zoning.IdList.
                var layout = export.GetLayout(layoutId)!;
                var path = Path.Combine(exportPath, $"{zoning.IdList}.pdf");
                PlotLayout(layout, plotInfo, validator, plotEngine, path, progressDialog);
                export.PostExport();
                progressDialog.OnEndPlot();
                plotEngine.EndPlot(null);
                plotEngine.Destroy();
            }

            validator.Dispose();
            plotInfo.Dispose();
        }
    }

    private void PlotLayout(Layout layout, PlotInfo plotInfo, PlotInfoValidator validator, PlotEngine engine, string filePath, PlotProgressDialog progressDialog)
    {
        _fc1Logger.Information(FC1LoggerForWhat.Acad, $"PlotService/PlotLayout for {layout.ObjectId} to {filePath}");
        var plotSettings = new PlotSettings(layout.ModelType);
        plotSettings.CopyFrom(layout);
        plotInfo.Layout = layout.ObjectId;
        // The layout is made current and the plot info validated before BeginDocument, which is
        // given the validated PlotInfo.
        LayoutManager.Current.CurrentLayout = layout.LayoutName;
        validator.Validate(plotInfo);

        // Each layout is one document plotted to filePath with one copy, so every call writes a
        // separate file.
        engine.BeginDocument(plotInfo, layout.LayoutName, null, 1, true, filePath);

        progressDialog.StatusMsgString = "plot";
        progressDialog.OnBeginSheet();
        progressDialog.LowerSheetProgressRange = 0;
        progressDialog.UpperSheetProgressRange = 100;
        progressDialog.SheetProgressPos = 0;

        var previewInfo = new PlotPageInfo();

        // Each document has one page; the sheet bar is set to 0, 50 and 100 around graphics
        // generation, with no finer progress in between.
        engine.BeginPage(previewInfo, plotInfo, true, null);
        engine.BeginGenerateGraphics(null);
        progressDialog.SheetProgressPos = 50;
        engine.EndGenerateGraphics(null);
        engine.EndPage(null);
        progressDialog.SheetProgressPos = 100;
        progressDialog.OnEndSheet();

        _sheetCount++;
        progressDialog.PlotProgressPos = _sheetCount;

        engine.EndDocument(null);
        previewInfo.Dispose();
        plotSettings.Dispose();
    }

    /// <summary>
    /// Sets the dialog texts and the job range 1 to nbPlot, then begins the plot. It runs before
    /// any PlotLayout call, so every BeginDocument falls inside the BeginPlot and EndPlot pair.
    /// </summary>
    private void InitializePlot(PlotProgressDialog progressDialog, PlotEngine engine, int nbPlot)
    {
         _fc1Logger.Information(FC1LoggerForWhat.Acad, "PlotService/InitializePlot");
        progressDialog.set_PlotMsgString(PlotMessageIndex.DialogTitle, "Plot");
        progressDialog.set_PlotMsgString(PlotMessageIndex.CancelJobButtonMessage, "Cancel all");
        progressDialog.set_PlotMsgString(PlotMessageIndex.CancelSheetButtonMessage, "Cancel");
        progressDialog.LowerPlotProgressRange = 1;
        progressDialog.UpperPlotProgressRange = nbPlot;
        progressDialog.PlotProgressPos = 1;
        progressDialog.OnBeginPlot();
        progressDialog.IsVisible = true;
        engine.BeginPlot(progressDialog, null);
    }
}
