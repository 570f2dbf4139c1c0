using System.Windows;

namespace ZENVERO.CommonViews.Views.PlansAndFolders
{
    /// <summary>
    /// Interaction logic for AddSourceFilesView.xaml
    /// </summary>
    public partial class AddSourceFilesView : Window
    {
        /// <summary>
        /// Only loads the XAML; no handlers are wired here.
        /// </summary>
        public AddSourceFilesView()
        {
            InitializeComponent();
        }
    }
}
