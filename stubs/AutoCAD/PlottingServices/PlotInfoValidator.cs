// Part of the AutoCAD stand-in (stubs/AutoCAD): stands in for AutoCAD's .NET API, written from the project's callers.
namespace Autodesk.AutoCAD.PlottingServices
{
    public class PlotInfoValidator : IDisposable
    {
        public int MediaMatchingPolicy { get; set; }
        /// <summary>A plot needs a layout to plot.</summary>
        public void Validate(PlotInfo info)
        {
            if (info.Layout.IsNull) throw new Runtime.Exception(Runtime.ErrorStatus.InvalidInput, "No layout to plot.");
            info.IsValidated = true;
        }
        public void Dispose() { }
    }
}
