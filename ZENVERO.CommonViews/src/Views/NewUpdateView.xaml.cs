using System.Windows;

namespace ZENVERO.CommonViews.Views
{
    /// <summary>
    /// Interaction logic for NewUpdateView.xaml
    /// </summary>
    public partial class NewUpdateView : Window
    {
        /// <summary>
        /// Builds the window from its XAML.
        /// </summary>
        public NewUpdateView()
        {
            InitializeComponent();
        }
    }
}
