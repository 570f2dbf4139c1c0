/*
 * Window where picking a folder in a list hands that folder to the MoveToViewModel set as its
 * DataContext, through Down.
 */
using System.Windows;
using System.Windows.Controls;
using ZENVERO.CommonViews.ViewModels.PlansAndFolders;
using ZENVERO.Models.Models;

namespace ZENVERO.CommonViews.Views.PlansAndFolders
{
    /// <summary>
    /// Interaction logic for MoveToView.xaml
    /// </summary>
    public partial class MoveToView : Window
    {
        public MoveToView()
        {
            InitializeComponent();
        }

        private void Selector_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // When the selection is cleared AddedItems is empty, so this index throws and the
                // empty catch below ignores the event.
                Folder selectFolder = (Folder)e.AddedItems[0];

                if (selectFolder is null)
                    return;

                ((MoveToViewModel)DataContext).Down(selectFolder);
            }
            catch { }
        }
    }
}
