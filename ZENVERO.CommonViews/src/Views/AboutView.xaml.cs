using System.Windows;

namespace ZENVERO.CommonViews.Views
{
    /// <summary>
    /// Interaction logic for AboutView.xaml
    /// </summary>
    public partial class AboutView : Window
    {
        /// <summary>
        /// Builds the window from its XAML.
        /// </summary>
        public AboutView()
        {
            InitializeComponent();
        }
       
    }
}
