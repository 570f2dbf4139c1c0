/*
 * Code-behind for the layer count window. It forwards the abort button and the checkbox to the
 * LayerCountViewModel held in DataContext.
 */
using System.Windows;
using System.Windows.Controls;
using ElneRio.ViewModels;

namespace ElneRio.Views
{
    /// <summary>
    /// Logique d'interaction pour LayerCountView.xaml
    /// </summary>
    public partial class LayerCountView : Window
    {
        public LayerCountView()
        {
            this.InitializeComponent();
        }
        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            LayerCountViewModel layerCountViewModel = (LayerCountViewModel) this.DataContext;
            layerCountViewModel.Abort();
        }

        /// <summary>
        /// Copies the checkbox state, which may be null, into ShowDiffOnly and reruns InitData so
        /// the data is rebuilt with that setting.
        /// </summary>
        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            LayerCountViewModel model = (LayerCountViewModel)this.DataContext;
            CheckBox data = (CheckBox)sender;
            model.ShowDiffOnly = data.IsChecked;
            model.InitData();
        }
    }
}
