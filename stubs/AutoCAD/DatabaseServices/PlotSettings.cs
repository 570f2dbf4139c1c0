// Part of the AutoCAD stand-in (stubs/AutoCAD): stands in for AutoCAD's .NET API, written from the project's callers.
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.DatabaseServices
{
    /// <summary>Named page setup; its settings are what CopyFrom copies.</summary>
    public class PlotSettings : DBObject
    {
        public PlotSettings(bool modelType) { ModelType = modelType; }
        public string PlotSettingsName { get; set; } = "";
        public bool ModelType { get; set; }
        public string PlotConfigurationName { get; set; } = "None";
        public string CanonicalMediaName { get; set; } = "ISO_A4_(297.00_x_210.00_MM)";
        public string CurrentStyleSheet { get; set; } = "";
        public Point2d PlotPaperSize { get; set; } = new Point2d(297, 210);
        public bool PlotCentered { get; set; } = true;
        public bool ScaleLineweights { get; set; }

        /// <summary>Adds a copy of these settings to the drawing's plot settings dictionary under PlotSettingsName.</summary>
        public void AddToPlotSettingsDictionary(Database towhichDb)
        {
            var dict = towhichDb.OpenTracked<DBDictionary>(towhichDb.PlotSettingsDictionaryId, true);
            dict.SetAt(PlotSettingsName, database == null ? this : (DBObject)Clone());
        }

        public override void CopyFrom(Runtime.RXObject source)
        {
            if (source is not PlotSettings other) throw new Runtime.Exception(Runtime.ErrorStatus.InvalidInput);
            foreach (var f in StateFiler.Fields(typeof(PlotSettings)).Where(f => f.DeclaringType == typeof(PlotSettings))) f.SetValue(this, f.GetValue(other));
        }
    }
}
