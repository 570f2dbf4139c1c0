using System.Windows;
using System.Windows.Media.Animation;

namespace ZENVERO.CommonViews.Views
{
    /// <summary>
    /// Interaction logic for Splash.xaml
    /// </summary>
    public partial class Splash : Window
    {
        /// <summary>
        /// Builds the splash window from its XAML; nothing else runs here.
        /// </summary>
        public Splash()
        {
            InitializeComponent();
        }
    }
}
