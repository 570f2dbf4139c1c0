/*
 * Keeps each Workspace's Selected flag in step with the window's list selection, so the chosen set
 * can be read from the items themselves.
 */
using System.Windows;
using System.Windows.Controls;
using ZENVERO.Models.Models;

namespace ZENVERO.CommonViews.Views.PlansAndFolders
{
    public partial class ChoiceWorkspacesView : Window
    {
        public ChoiceWorkspacesView()
        {
            InitializeComponent();
        }

        private void Selector_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            foreach (Workspace item in e.AddedItems)
            {
                item.Selected = true;
            }

            // Clearing deselected items means a workspace picked and then unpicked ends with
            // Selected false.
            foreach (Workspace item in e.RemovedItems)
            {
                item.Selected = false;
            }
        }
    }
}
