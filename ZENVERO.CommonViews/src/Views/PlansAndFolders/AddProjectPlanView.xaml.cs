/*
 * A window that narrows its plan list as the user types. On the first text change once items are
 * bound, the list's default collection view gets a case-insensitive name filter; later changes
 * refresh the view so the same filter re-runs against the new text.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using ZENVERO.Models.Models;

namespace ZENVERO.CommonViews.Views.PlansAndFolders
{
    /// <summary>
    /// Interaction logic for AddProjectPlanView.xaml.
    /// </summary>
    public partial class AddProjectPlanView : Window
    {
        /// <summary>
        ///     Initializes a new instance of the <see cref="AddProjectPlanView"/> class.
        /// </summary>
        public AddProjectPlanView()
        {
            InitializeComponent();
        }

        private bool CustomFilter(object obj)
        {
            // Empty filter text keeps every item.
            if (string.IsNullOrEmpty(FilterValue.Text))
                return true;
            // Assumes every item is a Plan; for example, "lan" keeps "Site Plan".
            return (((Plan)obj).Name.IndexOf(FilterValue.Text, System.StringComparison.OrdinalIgnoreCase) >= 0);
        }

        private void FilterValue_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            // Nothing is filtered until items are bound.
            if (PlansListView.ItemsSource != null)
            {
                var itemSourceList = CollectionViewSource.GetDefaultView(PlansListView.ItemsSource);
               
                // Setting Filter re-filters the view at once, so Refresh is needed only on later
                // edits.
                if(itemSourceList.Filter == null)
                {
                    var collectionView = CollectionViewSource.GetDefaultView(PlansListView.ItemsSource) as CollectionView;
                    if (collectionView != null)
                        collectionView.Filter = CustomFilter;
                }
                else
                    itemSourceList.Refresh();
            }

            
        }
    }
}
