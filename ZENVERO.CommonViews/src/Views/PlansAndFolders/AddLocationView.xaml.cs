/*
 * A toggle button that is already checked handles its preview mouse-down itself, so clicking it
 * again cannot uncheck it and a choice always stays selected.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace ZENVERO.CommonViews.Views.PlansAndFolders
{
    /// <summary>
    /// Interaction logic for AddLocationView.xaml
    /// </summary>
    public partial class AddLocationView : Window
    {
        public AddLocationView()
        {
            InitializeComponent();
        }
        private void ToggleButton_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            if ((sender as ToggleButton).IsChecked == true)
                e.Handled = true;
        }

    }
}
