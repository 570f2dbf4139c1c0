/*
 * Code-behind for an item palette whose DataContext is an ItemsPaletteViewModelBase. The phase,
 * company and assignee combo boxes pass their selected index to that view model, and the calendar
 * asks it to change the due date. Two toggle buttons open popups, which Escape, a chosen date or a
 * visibility change close. When the designation popup opens, the trade tree preselects the current
 * observation. The Ok button sends the chosen observation, the typed designation or both back to
 * the view model.
 */
using System.Windows.Controls;
using ZENVERO.CommonViews.ViewModels.Palettes;
using ZENVERO.Controls;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls.Primitives;
using System.Windows.Data;

namespace ZENVERO.CommonViews.Views.Palettes
{
    /// <summary>
    /// Logique d'interaction pour ItemsPaletteView.xaml
    /// </summary>
    public partial class ItemsPaletteView : UserControl
    {
        public ItemsPaletteView()
        {
            InitializeComponent();

            DesignPopupButton.PreviewKeyDown += CloseOnEscape;
        }

        /// <summary>
        /// Only the designation popup reacts to Escape; the date popup is closed by picking a date
        /// or by a visibility change.
        /// </summary>
        void CloseOnEscape(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
                DesignPopupButton.IsChecked = false;
        }

        private void Phase_SourceUpdated(object sender, DataTransferEventArgs e)
        {
            // The index is passed, not the item, so the view model must map it back to its own
            // list; it is -1 when nothing is selected.
            var combo = (ComboBox) sender;
            var idx = combo.SelectedIndex;
            ((ItemsPaletteViewModelBase) combo.DataContext).ChangePhase(idx);
        }

        private void Company_SourceUpdated(object sender, DataTransferEventArgs e)
        {
            var combo = (ComboBox)sender;
            var idx = combo.SelectedIndex;
            ((ItemsPaletteViewModelBase)combo.DataContext).ChangeCompany(idx);
        }

        private void Calendar_SourceUpdated(object sender, DataTransferEventArgs e)
        {
            var calendar = (Calendar) sender;
            var viewModel = (ItemsPaletteViewModelBase) calendar.DataContext;

            // Closes the date popup before the view model reacts to the new date.
            TogglePopupButton.IsChecked = false;

            viewModel.ChangeDueDate();
        }

        private void Assigned_SourceUpdated(object sender, DataTransferEventArgs e)
        {
            var combo = (ComboBox)sender;
            var idx = combo.SelectedIndex;
            ((ItemsPaletteViewModelBase)combo.DataContext).ChangeAssignee(idx);
        }

        private void Button_Ok_Click(object sender, RoutedEventArgs e)
        {
            var viewModel = (ItemsPaletteViewModelBase) DataContext;
            // Four cases: with trade input and a designation, both go to the view model; with
            // trade input only, the observation alone; with designation only, null plus the text;
            // with neither, nothing happens.
            if (viewModel.HasInputTrade)
            {
                // If the tree selection is not an observation, such as a trade node, nothing is
                // sent and the popup stays open.
                if (TreeviewTrade.SelectedItem is Models.Models.CommonObservation selected)
                {
                    if (viewModel.HasInputDesignation)
                    {
                        viewModel.ChangeTradeAndObservation(selected, NewDesign.Text);
                    }
                    else
                    {
                        viewModel.ChangeTradeAndObservation(selected);
                    }

                    DesignPopupButton.IsChecked = false;
                }
            }
            else if (viewModel.HasInputDesignation)
            {
                viewModel.ChangeTradeAndObservation(null, NewDesign.Text);
                DesignPopupButton.IsChecked = false;
            }
        }

        /// <summary>
        /// Runs on both showing and hiding, so the palette always appears with both popups closed.
        /// </summary>
        private void UserControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {

            DesignPopupButton.IsChecked = false;
            TogglePopupButton.IsChecked = false;
        }

        private void DesignPopup_Opened(object sender, System.EventArgs e)
        {
            var viewModel = (ItemsPaletteViewModelBase)DataContext;
            var trade = viewModel.CurrentObservation.Trade;
            var commonObservation = viewModel.CurrentObservation.CommonObservation;

            // Nothing is preselected unless the current observation has both a trade and a common
            // observation.
            if (trade == null || commonObservation == null)
            {
                return;
            }

            var find = false;
            // Each top-level item is cast to Trade, so any other item type in the tree throws
            // here.
            foreach (Models.Models.Trade tradePallete in TreeviewTrade.Items)
            {
                if (tradePallete.Id == trade.Id)
                {
                    foreach (Models.Models.CommonObservation commonObservationInTrade in tradePallete.CommonObservations)
                    {
                        if (commonObservationInTrade.Id == commonObservation.Id)
                        {
                            SelectInTreeview(TreeviewTrade, commonObservationInTrade);
                            find = true;
                            break;
                        }
                    }
                }

                // Stops scanning trades once the match is found in the inner loop.
                if (find)
                {
                    break;
                }
            }
        }

        /// <summary>
        /// Searches the tree depth first. ContainerFromItem only returns containers that have
        /// already been generated, so an item inside a collapsed or not yet realized branch is not
        /// found and the method returns false.
        /// </summary>
        private bool SelectInTreeview(ItemsControl control, object item)
        {
            if (control == null)
            {
                return false;
            }

            var container = control.ItemContainerGenerator.ContainerFromItem(item);

            if (container != null)
            {
                ((TreeViewItem)container).IsSelected = true;
                return true;
            }

            foreach (var childItem in control.Items)
            {
                // A child that has no generated container, or that is not an ItemsControl, becomes
                // null and is rejected by the null check at the top of the recursive call.
                var childControl = control.ItemContainerGenerator.ContainerFromItem(childItem) as ItemsControl;

                if (SelectInTreeview(childControl, item))
                {
                    return true;
                }
            }

            return false;
        }
    }
}
