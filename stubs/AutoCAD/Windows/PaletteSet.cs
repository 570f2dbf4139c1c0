// Part of the AutoCAD stand-in (stubs/AutoCAD): stands in for AutoCAD's .NET API, written from the project's callers.
namespace Autodesk.AutoCAD.Windows
{
    /// <summary>Palette window shell: keeps what is set on it and the visuals added to it.</summary>
    public class PaletteSet
    {
        public PaletteSet(string name, string cmd, Guid toolID) { Name = name; Command = cmd; ToolId = toolID; }
        public string Name { get; set; }
        public string Command { get; }
        public Guid ToolId { get; }
        public PaletteSetStyles Style { get; set; }
        public System.Drawing.Size MinimumSize { get; set; }
        public System.Drawing.Size Size { get; set; }
        public System.Drawing.Icon Icon { get; set; }
        public System.Drawing.Point Location { get; set; }
        public DockSides DockEnabled { get; set; }
        public DockSides Dock { get; set; }
        public bool Visible { get; set; }
        public Window.State WindowState { get; set; }
        public bool RolledUp { get; set; }
        public PaletteSetTitleBarLocation TitleBarLocation { get; set; }
        public List<(string name, System.Windows.Media.Visual visual)> Palettes { get; } = new();
        public void AddVisual(string name, System.Windows.Media.Visual control) => Palettes.Add((name, control));
        public void RecalculateDockSiteLayout() { }
    }
}
