using System.Windows;

namespace ZENVERO.CommonViews.Views.Generic
{
    /// <summary>
    /// Logique d'interaction pour AvertView.xaml
    /// </summary>
    public partial class AvertView : Window
    {
        /// <summary>
        /// Warning dialog window with no logic of its own.
        /// </summary>
        public AvertView()
        {
            InitializeComponent();
        }
    }
}
