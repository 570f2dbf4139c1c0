/*
 * Code-behind for the batch rename window. Each button handler casts DataContext to
 * BatchRenameViewModel and calls one of its methods, so that view model must be the DataContext
 * before any click.
 */
using System.Windows;
using Caliburn.Micro;
using ElneRio.ViewModels;

namespace ElneRio.Views
{
    /// <summary>
    /// Logique d'interaction pour BatchRenameView.xaml
    /// </summary>
    public partial class BatchRenameView : Window
    {
        public BatchRenameView()
        {
            InitializeComponent();
        }

        private void FileSelect_Click(object sender, RoutedEventArgs e)
        {
            ((BatchRenameViewModel)this.DataContext).SelectFile();
        }

        private void OpenFolder_Click(object sender, RoutedEventArgs e)
        {
            ((BatchRenameViewModel)this.DataContext).OpenFolder();
        }

        /// <summary>
        /// Runs the whole collect-then-write step, not just the workbook write.
        /// </summary>
        private void WriteExcel_Click(object sender, RoutedEventArgs e)
        {
            ((BatchRenameViewModel)this.DataContext).LoadZonesData();
        }

        private void ReadExcel_Click(object sender, RoutedEventArgs e)
        {
            ((BatchRenameViewModel)this.DataContext).ReadExcel();
        }

        private void CallRename_Click(object sender, RoutedEventArgs e)
        {
            ((BatchRenameViewModel)this.DataContext).Rename();
        }
    }
}
