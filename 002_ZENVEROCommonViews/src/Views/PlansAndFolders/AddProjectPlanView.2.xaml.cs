using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace ZENVERO.CommonViews.Views.PlansAndFolders
{
    public partial class AddProjectPlanView : Window
    {
        public AddProjectPlanView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Empty filter text lets every item through. Otherwise the match is a case-insensitive
        /// substring of the plan name, and each item is cast to Plan.
        /// </summary>
        private bool CustomFilter(object obj)
        {
            if (string.IsNullOrEmpty(FilterValue.Text))
                return true;

            return ((ZENVERO.Models.Models.Plan)obj).Name.IndexOf(FilterValue.Text, StringComparison.OrdinalIgnoreCase) >= 0;
        }

        private void FilterValue_TextChanged(object sender, TextChangedEventArgs e)
        {
            // There is nothing to filter until ItemsSource has been bound.
            if (PlansListView.ItemsSource != null)
            {
                ICollectionView view = CollectionViewSource.GetDefaultView(PlansListView.ItemsSource);

                // The first keystroke installs the filter, which applies it. Later keystrokes only
                // Refresh so that items are re-tested against the new text.
                if (view.Filter == null)
                {
                    if (CollectionViewSource.GetDefaultView(PlansListView.ItemsSource) is CollectionView collectionView)
                    {
                        collectionView.Filter = CustomFilter;
                    }
                }
                else
                {
                    view.Refresh();
                }
            }
        }
    }

}
