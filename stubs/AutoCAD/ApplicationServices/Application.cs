// Part of the AutoCAD stand-in (stubs/AutoCAD): stands in for AutoCAD's .NET API, written from the project's callers.
using System.Dynamic;

namespace Autodesk.AutoCAD.ApplicationServices
{
    /// <summary>The host application; the same state as Core.Application, plus its COM object.</summary>
    public static class Application
    {
        public static DocumentCollection DocumentManager => Core.Application.DocumentManager;
        public static Version Version => Core.Application.Version;
        public static object GetSystemVariable(string name) => Core.Application.GetSystemVariable(name);
        public static void SetSystemVariable(string name, object value) => Core.Application.SetSystemVariable(name, value);
        public static event EventHandler Idle { add => Core.Application.Idle += value; remove => Core.Application.Idle -= value; }
        public static event SystemVariableChangedEventHandler SystemVariableChanged { add => Core.Application.SystemVariableChanged += value; remove => Core.Application.SystemVariableChanged -= value; }

        /// <summary>Late-bound application object: ZoomExtents() and Preferences.Files printer paths.</summary>
        public static object AcadApplication { get; } = CreateAcadApplication();

        private static object CreateAcadApplication()
        {
            dynamic files = new ExpandoObject();
            files.PrinterDescPath = Path.Combine(Path.GetTempPath(), "AutoCAD", "PMP Files");
            files.PrinterConfigPath = Path.Combine(Path.GetTempPath(), "AutoCAD", "Plotters");
            // AutoCAD's plotter folders exist from its start.
            Directory.CreateDirectory(files.PrinterDescPath);
            Directory.CreateDirectory(files.PrinterConfigPath);
            dynamic preferences = new ExpandoObject();
            preferences.Files = files;
            dynamic app = new ExpandoObject();
            app.Preferences = preferences;
            app.ZoomExtents = (Action)(() => { });
            app.ZoomAll = (Action)(() => { });
            return app;
        }
    }
}
