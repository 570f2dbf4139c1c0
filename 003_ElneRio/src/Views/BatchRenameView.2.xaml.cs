using System.Windows;
using ElneRio.ViewModels;

namespace ElneRio.Views;

public partial class BatchRenameView : Window
{
    public BatchRenameView()
    {
        InitializeComponent();
    }

    /// <summary>
    /// The buttons pass through to the view model, which must be the DataContext or the cast
    /// throws.
    /// </summary>
    private void FileSelect_Click(object sender, RoutedEventArgs e)
    {
        ((BatchRenameViewModel) DataContext).SelectFile();
    }

    private void OpenFolder_Click(object sender, RoutedEventArgs e)
    {
        ((BatchRenameViewModel) DataContext).OpenFolder();
    }

    /// <summary>
    /// The "write" button rebuilds the data from the project and saves it to the spreadsheet.
    /// </summary>
    private void WriteExcel_Click(object sender, RoutedEventArgs e)
    {
        ((BatchRenameViewModel) DataContext).LoadZonesData();
    }

    private void ReadExcel_Click(object sender, RoutedEventArgs e)
    {
        ((BatchRenameViewModel) DataContext).ReadExcel();
    }

    private void CallRename_Click(object sender, RoutedEventArgs e)
    {
        ((BatchRenameViewModel) DataContext).Rename();
    }
}
