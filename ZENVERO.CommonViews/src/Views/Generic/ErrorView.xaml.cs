using System.Windows;
using System.Windows.Controls;

namespace ZENVERO.CommonViews.Views.Generic
{
    /// <summary>
    /// Logique d'interaction pour ErrorView.xaml
    /// </summary>
    public partial class ErrorView : Window
    {
        /// <summary>
        /// Error dialog window with no logic of its own.
        /// </summary>
        public ErrorView()
        {
            InitializeComponent();
        }
    }
}
