/*
 * Code-behind for a WPF browser palette that forwards user actions to the
 * BrowserPaletteViewModelBase held in DataContext. Most handlers cast DataContext to that view
 * model, do nothing when it is null, and call a single view-model method. The rest is view work
 * the view model does not do: two-way syncing between the list views' SelectedItems and each
 * Localisation's Selected flag, swapping the chevron image and hiding items while a zoning context
 * menu is open, and pointing shared context menus at the clicked row. It also re-applies
 * collection filters after search changes and passes mouse-wheel scrolling from the list views up
 * to their parent.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using ZENVERO.CommonViews.ViewModels.Palettes;
using ZENVERO.Controls.ExtendedButton;
using ZENVERO.Models.Models;
using ZENVERO.Resources;

namespace ZENVERO.CommonViews.Views.Palettes
{
    public partial class BrowserPaletteView
    {
        /// <summary>
        /// Subscribes all four zoning buttons' context menus to the same Opened and Closed
        /// handlers; this must come after InitializeComponent because the named buttons are not set
        /// before it runs.
        /// </summary>
        public BrowserPaletteView()
        {
            InitializeComponent();
            ActionsFolderZoningButton.ContextMenu.Closed += ContextMenuOnClosed;
            ActionsFolderZoningButton.ContextMenu.Opened += ContextMenuOnOpened;
            ActionsFolderZoningButtonLight.ContextMenu.Closed += ContextMenuOnClosed;
            ActionsFolderZoningButtonLight.ContextMenu.Opened += ContextMenuOnOpened;
            ActionsPlanZoningButton.ContextMenu.Closed += ContextMenuOnClosed;
            ActionsPlanZoningButton.ContextMenu.Opened += ContextMenuOnOpened;
            ActionsPlanZoningButtonLight.ContextMenu.Closed += ContextMenuOnClosed;
            ActionsPlanZoningButtonLight.ContextMenu.Opened += ContextMenuOnOpened;
        }

        /// <summary>
        /// Handles a row checkbox being checked or unchecked. Selected flags are the source of
        /// truth here: for each list, an item whose flag is set but is not in SelectedItems is
        /// added, and an item that is in SelectedItems but not flagged is removed. For example, if
        /// A is flagged but unselected and B is selected but unflagged, A is added and B is
        /// removed. Adding or removing raises SelectionChanged, which writes the same value back to
        /// the flag, so the two stay consistent. It then updates the view model.
        /// </summary>
        private void ChangeCheck(object sender, bool isCheck)
        {
            foreach (Localisation item in LocalisationsListView.Items)
            {
                if (item.Selected && !LocalisationsListView.SelectedItems.Contains(item))
                {
                    LocalisationsListView.SelectedItems.Add(item);
                }
                else if (!item.Selected && LocalisationsListView.SelectedItems.Contains(item))
                {
                    LocalisationsListView.SelectedItems.Remove(item);
                }
            }

            // The zones list is walked the same way, and its items are read as Localisation.
            foreach (Localisation item in ZonesListView.Items)
            {
                if (item.Selected && !ZonesListView.SelectedItems.Contains(item))
                {
                    ZonesListView.SelectedItems.Add(item);
                }
                else if (!item.Selected && ZonesListView.SelectedItems.Contains(item))
                {
                    ZonesListView.SelectedItems.Remove(item);
                }
            }

            // A null DataContext skips the view-model step; a DataContext of any other type makes
            // this cast throw.
            BrowserPaletteViewModelBase browserPaletteViewModelBase =
                (BrowserPaletteViewModelBase) DataContext;
            if (browserPaletteViewModelBase != null)
            {
                // Only a check selects a location; an uncheck just reconciles the lists and
                // re-tests the all-checked state.
                if (isCheck)
                {
                    CheckBox checkBox = (CheckBox) sender;
                    // The second argument to CheckUncheckAll is false for a Zone row and true for
                    // any other row.
                    if (checkBox.DataContext is Zone)
                    {
                        browserPaletteViewModelBase.CheckUncheckAll(false, false);
                    }
                    else
                    {
                        browserPaletteViewModelBase.CheckUncheckAll(false, true);
                    }

                    // SelectedLocation becomes the checked row's item, and the Goto and Open
                    // handlers below act on it.
                    browserPaletteViewModelBase.SelectedLocation = (Localisation) checkBox.DataContext;
                }

                browserPaletteViewModelBase.TestAllChecked();
            }
        }

        private void ToggleButton_OnChecked(object sender, RoutedEventArgs e)
        {
            ChangeCheck(sender, true);
        }

        private void ToggleButton_OnUnchecked(object sender, RoutedEventArgs e)
        {
            ChangeCheck(sender, false);
        }

        /// <summary>
        /// Like the other Call handlers, this takes the view model from the palette's DataContext
        /// and does nothing when it is null.
        /// </summary>
        private void CallSortZones(object sender, RoutedEventArgs e)
        {
            BrowserPaletteViewModelBase viewModel = (BrowserPaletteViewModelBase) DataContext;
            viewModel?.SortZones();
        }

        private void CallOpenLocalisation(object sender, RoutedEventArgs e)
        {
            BrowserPaletteViewModelBase viewModel = (BrowserPaletteViewModelBase) DataContext;
            // Opens the stored SelectedLocation, not the item under the clicked control;
            // double-clicking does the same.
            viewModel?.MoveInsideFolder(viewModel.SelectedLocation, true);
        }

        private void CallPublishFolder(object sender, RoutedEventArgs e)
        {
            BrowserPaletteViewModelBase viewModel = (BrowserPaletteViewModelBase) DataContext;
            viewModel?.PublishToProject(true, true);
        }

        private void CallGenA0Folder(object sender, RoutedEventArgs e)
        {
            ((BrowserPaletteViewModelBase) DataContext)?.ExportZonesList();
        }

        private void CallRenameLocalisation(object sender, RoutedEventArgs e)
        {
            BrowserPaletteViewModelBase viewModel = (BrowserPaletteViewModelBase) DataContext;
            viewModel?.RenameLocalisation();
        }

        private void CallMoveLocalisation(object sender, RoutedEventArgs e)
        {
            BrowserPaletteViewModelBase viewModel = (BrowserPaletteViewModelBase) DataContext;
            viewModel?.MoveLocalisation();
        }

        private void CallDeleteLocalisation(object sender, RoutedEventArgs e)
        {
            BrowserPaletteViewModelBase viewModel = (BrowserPaletteViewModelBase) DataContext;
            viewModel?.DeleteLocalisation();
        }

        /// <summary>
        /// Opens the button's own context menu. The button's DataContext is copied onto the menu so
        /// its items bind to the same object. The button is stored in Tag so the Opened and Closed
        /// handlers can find it when PlacementTarget is not set, which can happen when a menu is
        /// opened by setting IsOpen.
        /// </summary>
        private void ClickOnZoningEditButton(object sender, RoutedEventArgs e)
        {
            Button button = (Button) sender;
            ContextMenu contextMenu = button.ContextMenu;
            contextMenu.DataContext = button.DataContext;
            contextMenu.Tag = sender;
            // Setting IsOpen raises Opened, which turns the chevron up and sets item visibility.
            if (!contextMenu.IsOpen)
            {
                contextMenu.IsOpen = true;
            }
        }

        /// <summary>
        /// Chooses one of four chevron images: down when active is false and up when it is true,
        /// each in a dark or light variant depending on IsDarkTheme. For example, active false with
        /// IsDarkTheme true gives chevron_downDark. The button's DataContext must be the view
        /// model, or the cast throws.
        /// </summary>
        private void
            ChangeZoningEditButtonImage(ImageButton sender, bool active)
        {
            var viewModel = (BrowserPaletteViewModelBase) sender.DataContext;
            ImageSourceConverter imgSourceConv = new ImageSourceConverter();
            BitmapSource img;
            if (!active && viewModel.IsDarkTheme)
            {
                img = (BitmapSource) imgSourceConv.ConvertFrom(Images.chevron_downDark);
            }
            else if (!active)
            {
                img = (BitmapSource) imgSourceConv.ConvertFrom(Images.chevron_downLight);
            }
            else if (viewModel.IsDarkTheme)
            {
                img = (BitmapSource) imgSourceConv.ConvertFrom(Images.chevron_upDark);
            }
            else
            {
                img = (BitmapSource) imgSourceConv.ConvertFrom(Images.chevron_upLight);
            }

            sender.FcImage = img;
        }

        /// <summary>
        /// Sets the visibility of the menu item at index posit, read as a Control.
        /// </summary>
        private void ChangeVisibilityFromGed(ContextMenu menu, int posit, Visibility visibility)
        {
            (menu.Items[posit] as Control).Visibility = visibility;
        }

        /// <summary>
        /// Shows or collapses a fixed set of menu items: they are visible only when IsFromGed is
        /// false. Which items are affected depends on IsCurrentAFolder: indexes 9 and 10 when it is
        /// true, and 0, 2 and 3 otherwise. The indexes follow the order of items in the menu
        /// markup, so adding or reordering items there means updating these numbers. Other items
        /// keep their visibility.
        /// </summary>
        private void ChangeVisibilityFromGed(ImageButton sender, ContextMenu menu)
        {
            var viewModel = (BrowserPaletteViewModelBase) sender.DataContext;
            Visibility show = Visibility.Collapsed;
            if (!viewModel.IsFromGed)
            {
                show = Visibility.Visible;
            }

            if (viewModel.IsCurrentAFolder)
            {
                ChangeVisibilityFromGed(menu, 9, show);
                ChangeVisibilityFromGed(menu, 10, show);
            }
            else
            {
                ChangeVisibilityFromGed(menu, 0, show);
                ChangeVisibilityFromGed(menu, 3, show);
                ChangeVisibilityFromGed(menu, 2, show);
            }
        }

        private void ContextMenuOnOpened(object sender, RoutedEventArgs e)
        {
            ContextMenu menu = (ContextMenu) sender;
            // PlacementTarget is tried first; when it is null, the button stored in Tag by
            // ClickOnZoningEditButton is used.
            dynamic zoningButton = menu.PlacementTarget;
            if (zoningButton == null)
            {
                zoningButton = menu.Tag;
            }

            // Image first, then item visibility; both read the button's DataContext as the view
            // model.
            ChangeZoningEditButtonImage((ImageButton) zoningButton, true);
            ChangeVisibilityFromGed((ImageButton) zoningButton, menu);
        }

        /// <summary>
        /// Puts the chevron back to its down image when the menu closes, finding the button the
        /// same way as on open.
        /// </summary>
        private void ContextMenuOnClosed(object sender, RoutedEventArgs e)
        {
            ContextMenu menu = (ContextMenu) sender;
            dynamic zoningButton = menu.PlacementTarget;
            if (zoningButton == null)
            {
                zoningButton = menu.Tag;
            }

            ChangeZoningEditButtonImage((ImageButton) zoningButton, false);
        }

        /// <summary>
        /// One shared menu serves every row. Its DataContext is overwritten with the clicked row's
        /// item on each click, so its commands act on that row.
        /// </summary>
        private void ClickOnEditButton(object sender, RoutedEventArgs e)
        {
            Button button = (Button) sender;
            this.ListViewContextMenu.DataContext = button.DataContext;
            if (!ListViewContextMenu.IsOpen)
            {
                ListViewContextMenu.IsOpen = true;
            }
        }

        private void ClickOnZoneEditButton(object sender, RoutedEventArgs e)
        {
            Button button = (Button) sender;
            ListViewZonesContextMenu.DataContext = button.DataContext;
            if (!ListViewZonesContextMenu.IsOpen)
            {
                ListViewZonesContextMenu.IsOpen = true;
            }
        }

        private void CallHideAllZoningHatch(object sender, RoutedEventArgs e)
        {
            BrowserPaletteViewModelBase viewModel = (BrowserPaletteViewModelBase) DataContext;
            viewModel?.HideAllHatches();
        }

        private void CallShowAllZoningHatch(object sender, RoutedEventArgs e)
        {
            BrowserPaletteViewModelBase viewModel = (BrowserPaletteViewModelBase) DataContext;
            viewModel?.ShowAllHatches();
        }

        private void ClickOnEditButtonPlanMaster(object sender, RoutedEventArgs e)
        {
            Button button = (Button) sender;
            PlanContextMenu.DataContext = button.DataContext;
            if (!PlanContextMenu.IsOpen)
            {
                PlanContextMenu.IsOpen = true;
            }

            // Marking the click handled stops it from reaching handlers on ancestor elements, such
            // as the containing row.
            e.Handled = true;
        }

        private void ClickOnLayerButton(object sender, RoutedEventArgs e)
        {
            Button button = (Button) sender;
            // The menu is a resource, so one instance is reused by every layer button and its
            // DataContext is replaced on each click; FindResource throws if the key is missing.
            ContextMenu contextMenu = (ContextMenu) FindResource("LayerContextMenu");
            contextMenu.DataContext = button.DataContext;
            if (!contextMenu.IsOpen)
            {
                contextMenu.IsOpen = true;
            }

            e.Handled = true;
        }

        private void ClickOnMasterLayerButton(object sender, RoutedEventArgs e)
        {
            Button button = (Button) sender;
            ContextMenu contextMenu = (ContextMenu) FindResource("MasterLayerContextMenu");
            contextMenu.DataContext = button.DataContext;
            if (!contextMenu.IsOpen)
            {
                contextMenu.IsOpen = true;
            }

            e.Handled = true;
        }

        private void CallEditSourceFile(object sender, RoutedEventArgs e)
        {
            BrowserPaletteViewModelBase viewModel = (BrowserPaletteViewModelBase) DataContext;
            viewModel?.EditSourceFile();
        }

        /// <summary>
        /// The layer comes from the menu item's DataContext, normally inherited from the menu
        /// opened for that layer. A MasterLayer goes to one DeleteLayer overload; anything else is
        /// cast to SecondaryLayer, which throws for other types.
        /// </summary>
        private void CallDeleteLayer(object sender, RoutedEventArgs e)
        {
            BrowserPaletteViewModelBase viewModel = (BrowserPaletteViewModelBase) DataContext;
            if (viewModel != null)
            {
                object layer = ((MenuItem) sender).DataContext;
                if (layer is MasterLayer masterLayer)
                {
                    viewModel.DeleteLayer(masterLayer);
                }
                else
                {
                    viewModel.DeleteLayer((SecondaryLayer) layer);
                }
            }
        }

        private void CallRenameLayer(object sender, RoutedEventArgs e)
        {
            BrowserPaletteViewModelBase viewModel = (BrowserPaletteViewModelBase) DataContext;
            if (viewModel != null)
            {
                object layer = ((MenuItem) sender).DataContext;
                // Rename needs no branch because it takes the base Layer type.
                viewModel.RenameLayer((Layer) layer);
            }
        }

        /// <summary>
        /// Dispatches on the layer type in the same way as CallDeleteLayer.
        /// </summary>
        private void CallEditLayer(object sender, RoutedEventArgs e)
        {
            BrowserPaletteViewModelBase viewModel = (BrowserPaletteViewModelBase) DataContext;
            if (viewModel != null)
            {
                object layer = ((MenuItem) sender).DataContext;
                if (layer is MasterLayer masterLayer)
                {
                    viewModel.EditLayer(masterLayer);
                }
                else
                {
                    viewModel.EditLayer((SecondaryLayer) layer);
                }
            }
        }

        private void CallDuplicateFolder(object sender, RoutedEventArgs e)
        {
            BrowserPaletteViewModelBase viewModel = (BrowserPaletteViewModelBase) DataContext;
            viewModel?.DuplicateFolder();
        }

        private void CallDuplicateCurrentFolder(object sender, RoutedEventArgs e)
        {
            BrowserPaletteViewModelBase viewModel = (BrowserPaletteViewModelBase) DataContext;
            viewModel?.DuplicateCurrentFolder();
        }

        private void CallRenameCurrentLocalisation(object sender, RoutedEventArgs e)
        {
            BrowserPaletteViewModelBase viewModel = (BrowserPaletteViewModelBase) DataContext;
            viewModel?.RenameCurrentLocalisation();
        }

        private void CallMoveCurrentLocalisation(object sender, RoutedEventArgs e)
        {
            BrowserPaletteViewModelBase viewModel = (BrowserPaletteViewModelBase) DataContext;
            viewModel?.MoveCurrentLocalisation();
        }

        private void CallDeleteCurrentLocalisation(object sender, RoutedEventArgs e)
        {
            BrowserPaletteViewModelBase viewModel = (BrowserPaletteViewModelBase) DataContext;
            viewModel?.DeleteCurrentLocalisation();
        }

        private void CallGotoLinkedPlan(object sender, RoutedEventArgs e)
        {
            BrowserPaletteViewModelBase viewModel = (BrowserPaletteViewModelBase) DataContext;
            // Acts on SelectedLocation, which ChangeCheck sets when a row is checked.
            viewModel?.GotoPlanFromZone(viewModel.SelectedLocation);
        }

        private void CallGotoLinkedZone(object sender, RoutedEventArgs e)
        {
            BrowserPaletteViewModelBase viewModel = (BrowserPaletteViewModelBase) DataContext;
            viewModel?.GotoZoneFromPlan(viewModel.SelectedLocation);
        }

        private void CallGotoLinkedZoneFromCurrentPlan(object sender, RoutedEventArgs e)
        {
            BrowserPaletteViewModelBase viewModel = (BrowserPaletteViewModelBase) DataContext;
            viewModel?.GotoZoneFromCurrentPlan();
        }

        /// <summary>
        /// Writes list selection back to each item's Selected flag, the reverse of the
        /// reconciliation in ChangeCheck. Every added or removed item must be a Localisation, or
        /// the foreach cast throws.
        /// </summary>
        private void Selector_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            foreach (Localisation item in e.AddedItems)
            {
                item.Selected = true;
            }

            foreach (Localisation item in e.RemovedItems)
            {
                item.Selected = false;
            }
        }

        /// <summary>
        /// Same action as the open-localisation menu entry: it uses SelectedLocation, not the
        /// double-clicked item.
        /// </summary>
        private void HandleDoubleClick(object sender, MouseButtonEventArgs e)
        {
            BrowserPaletteViewModelBase viewModel = (BrowserPaletteViewModelBase) DataContext;
            viewModel?.MoveInsideFolder(viewModel.SelectedLocation, true);
        }

        /// <summary>
        /// Sends the wheel event on from a list view to its parent so an outer scroll container
        /// scrolls rather than the list consuming it. The preview event is marked handled, and a
        /// new bubbling MouseWheel event with the same device, timestamp and delta is raised on the
        /// control's Parent, which must be a UIElement. The Handled check stops an event that was
        /// already dealt with from being forwarded again.
        /// </summary>
        private void ListView_OnPreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            if (!e.Handled)
            {
                e.Handled = true;
                MouseWheelEventArgs eventArg =
                    new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta)
                    {
                        RoutedEvent = MouseWheelEvent,
                        Source = sender
                    };
                (((Control) sender).Parent as UIElement).RaiseEvent(eventArg);
            }
        }

        private void CallSwitchToSearchMode(object sender, RoutedEventArgs e)
        {
            BrowserPaletteViewModelBase viewModel = (BrowserPaletteViewModelBase) DataContext;
            viewModel?.SwitchToSearchMode(true);
        }

        /// <summary>
        /// Filters are refreshed after leaving search mode so both lists are filtered again under
        /// the new mode.
        /// </summary>
        private void CallCloseSearchMode(object sender, RoutedEventArgs e)
        {
            BrowserPaletteViewModelBase viewModel = (BrowserPaletteViewModelBase) DataContext;
            if (viewModel != null)
            {
                viewModel.SwitchToSearchMode(false);
                RefreshFilters();
            }
        }

        /// <summary>
        /// Each keystroke re-tests the all-checked state before re-filtering, since the visible
        /// items may change.
        /// </summary>
        private void FilterValue_TextChanged(object sender, TextChangedEventArgs e)
        {
            BrowserPaletteViewModelBase viewModel = (BrowserPaletteViewModelBase) DataContext;
            if (viewModel != null)
            {
                viewModel.TestAllChecked();
                RefreshFilters();
            }
        }

        /// <summary>
        /// The default view is the collection view shared with each list, so Refresh re-runs its
        /// Filter on every item. Views without a filter are not refreshed, and both lists are
        /// expected to have an ItemsSource.
        /// </summary>
        private void RefreshFilters()
        {
            var view = CollectionViewSource.GetDefaultView(this.ZonesListView.ItemsSource);
            if (view.Filter != null)
            {
                view.Refresh();
            }

            view = CollectionViewSource.GetDefaultView(this.LocalisationsListView.ItemsSource);
            if (view.Filter != null)
            {
                view.Refresh();
            }
        }

        /// <summary>
        /// Runs whenever the box is shown or hidden. UpdateLayout first lays out the newly shown
        /// box so that Focus can land on it.
        /// </summary>
        private void LightSearchBoxFolder_OnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            LightFolderSearchBox.UpdateLayout();
            this.LightFolderSearchBox.Focus();
        }

        /// <summary>
        /// Same layout-then-focus step for the dark folder search box.
        /// </summary>
        private void DarkSearchBoxFolder_OnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            DarkFolderSearchBox.UpdateLayout();
            this.DarkFolderSearchBox.Focus();
        }

        /// <summary>
        /// Same layout-then-focus step for the light root search box.
        /// </summary>
        private void LightSearchBoxRoot_OnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            LightRootSearchBox.UpdateLayout();
            this.LightRootSearchBox.Focus();
        }

        /// <summary>
        /// Same layout-then-focus step for the dark root search box.
        /// </summary>
        private void DarkSearchBoxRoot_OnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            DarkRootSearchBox.UpdateLayout();
            this.DarkRootSearchBox.Focus();
        }

        /// <summary>
        /// Unlike CallPublishFolder, which passes two flags to PublishToProject, this calls
        /// PublishCurrentFolder.
        /// </summary>
        private void CallPublishCurrentFolder(object sender, RoutedEventArgs e)
        {
            ((BrowserPaletteViewModelBase) DataContext)?.PublishCurrentFolder();
        }

        /// <summary>
        /// Publishes the current zones through the view model, doing nothing when DataContext is
        /// null.
        /// </summary>
        private void CallPublishZones(object sender, RoutedEventArgs e)
        {
            ((BrowserPaletteViewModelBase) DataContext)?.PublishCurrentZones();
        }
    }
}
