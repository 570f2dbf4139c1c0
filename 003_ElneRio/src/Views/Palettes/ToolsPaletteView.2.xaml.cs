using System.Windows.Controls;

namespace ElneRio.Views.Palettes;

public partial class ToolsPaletteView : UserControl
{
    /// <summary>
    /// Only the XAML code is loaded; the palette has no code-behind logic.
    /// </summary>
    public ToolsPaletteView()
    {
        InitializeComponent();
    }
}
