/*
 * Lets the user pick an organization from a list narrowed by a text filter. On activation,
 * CustomFilter is installed on the list's default view. Each text change refreshes that view and
 * shows an error label when nothing matches. The window hides when deactivated and closes on abort
 * or when an item is selected.
 */
using ZENVERO.Models.Models;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace ZENVERO.CommonViews.Views
{
    /// <summary>
    /// Interaction logic for OrganizationChoiceView.xaml
    /// </summary>
    public partial class OrganizationChoiceView : Window
    {
        public OrganizationChoiceView()
        {
            InitializeComponent();
        }

        private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            // GetDefaultView returns the same shared view that ThenActivated filters, so Refresh
            // runs CustomFilter again against the current text.
            ICollectionView cv = CollectionViewSource.GetDefaultView(SelectionList.ItemsSource);
            cv.Refresh();
            if (cv.IsEmpty)
            {
                ErrorLabel.Visibility = Visibility.Visible;
            }
            else
            {
                ErrorLabel.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Test si l'entreprise correspond au filtre ou non
        /// </summary>
        /// <param name="obj">Organisation a tester</param>
        /// <returns>Retourne si l'entreprie correspond au filtre</returns>
        private bool CustomFilter(object obj)
        {
            // An empty filter accepts every organization.
            if (string.IsNullOrEmpty(FilterValue.Text))
            {
                return true;
            }
            Organization itemOrga = (Organization)obj;
            // Case-insensitive substring match on Name, or on PublicId when it is present; "ab"
            // matches "Lab Corp".
            return itemOrga.Name.IndexOf(FilterValue.Text, StringComparison.OrdinalIgnoreCase) >= 0
                || (itemOrga.PublicId != null && itemOrga.PublicId.IndexOf(FilterValue.Text, StringComparison.OrdinalIgnoreCase) >= 0);
        }

        private void ThenActivated(object sender, EventArgs e)
        {
            // Runs on every activation; assigning Filter causes the view to filter its items
            // again.
            var source = CollectionViewSource.GetDefaultView(SelectionList.ItemsSource) as CollectionView;
            source.Filter = CustomFilter;
        }

        protected override void OnDeactivated(EventArgs e)
        {
            base.OnDeactivated(e);
            // Any exception thrown by Hide is ignored, so deactivation never raises an error.
            try { Hide(); } catch { }
        }

        private void Button_Abort_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void SelectionList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Only a change that adds a selection closes the window; a change that only removes
            // items leaves it open.
            if (e.AddedItems.Count > 0)
            {
                this.Close();
            }
        }
    }
}
