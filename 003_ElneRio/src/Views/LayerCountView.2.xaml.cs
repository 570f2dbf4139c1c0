using System.Windows;
using System.Windows.Controls;
using ElneRio.ViewModels;

namespace ElneRio.Views;

public partial class LayerCountView : Window
{
    public LayerCountView()
    {
        InitializeComponent();
    }

    private void Button_Click_1(object sender, RoutedEventArgs e)
    {
        ((LayerCountViewModel)DataContext).Abort();
    }

    /// <summary>
    /// The checkbox may be indeterminate, so a null value is passed on as it is before the data is
    /// rebuilt.
    /// </summary>
    private void CheckBox_Checked(object sender, RoutedEventArgs e)
    {
        var viewmodel = (LayerCountViewModel)DataContext;
        var checkbox = (CheckBox)sender;

        viewmodel.ShowDiffOnly = checkbox.IsChecked;
        viewmodel.InitData();
    }
}
