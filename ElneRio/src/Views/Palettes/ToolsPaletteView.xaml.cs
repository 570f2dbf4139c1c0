using System.Windows.Controls;

namespace ElneRio.Views.Palettes
{
    /// <summary>
    /// Logique d'interaction pour ToolsPaletteView.xaml
    /// </summary>
    public partial class ToolsPaletteView : UserControl
    {
        /// <summary>
        /// Palette content; it is hosted as a UserControl, not as a Window like the other views.
        /// </summary>
        public ToolsPaletteView()
        {
            this.InitializeComponent();
        }
    }
}
