using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using ZENVERO.CommonViews.ViewModels.Palettes;
using ZENVERO.Controls.ExtendedButton;
using ZENVERO.Models.Models;
using ZENVERO.Models.Models.Web;
using ZENVERO.Models.Utils;
using ZENVERO.Resources;

namespace ZENVERO.CommonViews.Views.Palettes;

public partial class BrowserPaletteView
{
    public BrowserPaletteView()
    {
        InitializeComponent();

        ((ContextMenu)ActionsFolderZoningButton.ContextMenu).Closed += ContextMenuOnClosed;
        ((ContextMenu)ActionsFolderZoningButton.ContextMenu).Opened += ContextMenuOnOpened;

        ((ContextMenu)ActionsFolderZoningButtonLight.ContextMenu).Closed += ContextMenuOnClosed;
        ((ContextMenu)ActionsFolderZoningButtonLight.ContextMenu).Opened += ContextMenuOnOpened;

        ((ContextMenu)ActionsPlanZoningButton.ContextMenu).Closed += ContextMenuOnClosed;
        ((ContextMenu)ActionsPlanZoningButton.ContextMenu).Opened += ContextMenuOnOpened;

        ((ContextMenu)ActionsPlanZoningButtonLight.ContextMenu).Closed += ContextMenuOnClosed;
        ((ContextMenu)ActionsPlanZoningButtonLight.ContextMenu).Opened += ContextMenuOnOpened;
    }

    /// <summary>
    /// This first pushes each item's Selected flag into the list views' SelectedItems, so the two
    /// stay in step in both lists. Selector_OnSelectionChanged writes the reverse direction. The
    /// add or remove only happens on a mismatch, which keeps the resulting SelectionChanged from
    /// looping.
    /// </summary>
    private void ChangeCheck(object sender, bool isCheck)
    {
        foreach (Localisation localisation in LocalisationsListView.Items)
        {
            if (localisation.Selected && !LocalisationsListView.SelectedItems.Contains(localisation))
            {
                LocalisationsListView.SelectedItems.Add(localisation);
            }
            else if (!localisation.Selected && LocalisationsListView.SelectedItems.Contains(localisation))
            {
                LocalisationsListView.SelectedItems.Remove(localisation);
            }
        }

        foreach (Localisation zone in ZonesListView.Items)
        {
            if (zone.Selected && !ZonesListView.SelectedItems.Contains(zone))
            {
                ZonesListView.SelectedItems.Add(zone);
            }
            else if (!zone.Selected && ZonesListView.SelectedItems.Contains(zone))
            {
                ZonesListView.SelectedItems.Remove(zone);
            }
        }

        if (DataContext is BrowserPaletteViewModelBase viewModel)
        {
            // Checking a box clears the other checks first and then makes its item the selected
            // location. A Zone leaves the second flag false, and anything else passes true.
            // Unchecking only re-evaluates the "all checked" state.
            if (isCheck)
            {
                var selectedCheckBox = (CheckBox)sender;
                
                if ((selectedCheckBox).DataContext is Zone)
                {
                    viewModel.CheckUncheckAll(false, false);
                }
                else
                {
                    viewModel.CheckUncheckAll(false, true);
                }

                // This assumes the checkbox's DataContext is a Localisation. Any other type throws
                // here.
                viewModel.SelectedLocation = (Localisation)(selectedCheckBox).DataContext;
            }
            viewModel.TestAllChecked();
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

    private void CallSortZones(object sender, RoutedEventArgs e)
    {
        (DataContext as BrowserPaletteViewModelBase)?.SortZones();
    }

    private void CallOpenLocalisation(object sender, RoutedEventArgs e)
    {
        if (DataContext is BrowserPaletteViewModelBase viewModel) viewModel.MoveInsideFolder(viewModel.SelectedLocation, true);
    }

    private void CallPublishFolder(object sender, RoutedEventArgs e)
    {
        (DataContext as BrowserPaletteViewModelBase)?.PublishToProject(true, true);
    }

    private void CallGenA0Folder(object sender, RoutedEventArgs e)
    {
        (DataContext as BrowserPaletteViewModelBase)?.ExportZonesList();
    }

    private void CallRenameLocalisation(object sender, RoutedEventArgs e)
    {
        if (DataContext is BrowserPaletteViewModelBase viewModel) viewModel.RenameLocalisation();
    }

    private void CallMoveLocalisation(object sender, RoutedEventArgs e)
    {
        if (DataContext is BrowserPaletteViewModelBase viewModel) viewModel.MoveLocalisation();
    }

    private void CallDeleteLocalisation(object sender, RoutedEventArgs e)
    {
        if (DataContext is BrowserPaletteViewModelBase viewModel) viewModel.DeleteLocalisation();
    }

    private void ClickOnZoningEditButton(object sender, RoutedEventArgs e)
    {
        var selectedButton = (Button)sender;

        // The button is kept in Tag so the Opened and Closed handlers can find it when
        // PlacementTarget is not set.
        ContextMenu zoningChosenMenu = selectedButton.ContextMenu;
        zoningChosenMenu.DataContext = selectedButton.DataContext;
        zoningChosenMenu.Tag = sender;
        
        if (!zoningChosenMenu.IsOpen) zoningChosenMenu.IsOpen = true;
    }

    /// <summary>
    /// The chevron points up while the menu is open and down when it is closed. The variant used
    /// matches the current theme.
    /// </summary>
    private void ChangeZoningEditButtonImage(ImageButton sender, bool active)
    {
        var viewModel = (BrowserPaletteViewModelBase)sender.DataContext;
        var bitmapConverter = new ImageSourceConverter();
        BitmapSource button;
        
        switch (active)
        {
            case false when viewModel.IsDarkTheme:
                button = (BitmapSource)bitmapConverter.ConvertFrom(Images.chevron_downDark);
                break;
            case false:
                button = (BitmapSource)bitmapConverter.ConvertFrom(Images.chevron_downLight);
                break;
            default:
            {
                button = viewModel.IsDarkTheme 
                    ? (BitmapSource)bitmapConverter.ConvertFrom(Images.chevron_upDark) 
                    : (BitmapSource)bitmapConverter.ConvertFrom(Images.chevron_upLight);
                break;
            }
        }
        sender.FcImage = button;
    }

    /// <summary>
    /// Items are addressed by position in the menu's Items collection, so reordering or inserting
    /// entries in the XAML menus changes which entries get hidden.
    /// </summary>
    private void ChangeVisibilityFromGed(ContextMenu menu, int posit, Visibility visibility)
    {
        var menuItem = menu.Items[posit] as Control;
        menuItem.Visibility = visibility;
    }

    /// <summary>
    /// Entries are collapsed when the content comes from document management and shown again
    /// otherwise. This runs on every open because the same menu instance is reused across items.
    /// </summary>
    private void ChangeVisibilityFromGed(ImageButton sender, ContextMenu menu)
    {
        var viewModel = (BrowserPaletteViewModelBase)sender.DataContext;
        Visibility visibility= Visibility.Visible; 

        if (viewModel.IsFromGed)
        {
            visibility = Visibility.Collapsed;
        }

        // The folder menu and the plan menu have different layouts, so each has its own set of
        // positions. A folder only toggles positions 9 and 10.
        if (viewModel.IsCurrentAFolder)
        {
            ChangeVisibilityFromGed(menu, 9, visibility);
            ChangeVisibilityFromGed(menu, 10, visibility);
            return;
        }

        ChangeVisibilityFromGed(menu, 0, visibility);
        ChangeVisibilityFromGed(menu, 3, visibility);
        ChangeVisibilityFromGed(menu, 2, visibility);
    }

    /// <summary>
    /// PlacementTarget is null when the menu was opened programmatically from a click rather than
    /// by right-click. Tag then holds the button stored in ClickOnZoningEditButton. The target must
    /// be an ImageButton whose DataContext is the palette view model, or the casts below throw.
    /// </summary>
    private void ContextMenuOnOpened(object sender, RoutedEventArgs e)
    {
        var contextMenu = (ContextMenu)sender;
        dynamic settings = contextMenu.PlacementTarget;

        if (settings == null) 
        {
            settings = contextMenu.Tag;   
        }

        ChangeZoningEditButtonImage((ImageButton)settings, true);
        ChangeVisibilityFromGed((ImageButton)settings, contextMenu);
    }

    /// <summary>
    /// The menu is resolved the same way as on open, so the chevron reverts to "down" however the
    /// menu was opened.
    /// </summary>
    private void ContextMenuOnClosed(object sender, RoutedEventArgs e)
    {
        var contextMenu = (ContextMenu)sender;
        dynamic settings = contextMenu.PlacementTarget;
        
        if (settings == null) 
        {
            settings = contextMenu.Tag;
        }

        ChangeZoningEditButtonImage((ImageButton)settings, false);
    }

    private void ClickOnEditButton(object sender, RoutedEventArgs e)
    {
        var selectedButton = (Button)sender;

        ListViewContextMenu.DataContext = selectedButton.DataContext;
        if (!ListViewContextMenu.IsOpen) ListViewContextMenu.IsOpen = true;
    }

    private void ClickOnZoneEditButton(object sender, RoutedEventArgs e)
    {
        var selectedButton = (Button)sender;

        ListViewZonesContextMenu.DataContext = selectedButton.DataContext;
        if (!ListViewZonesContextMenu.IsOpen) ListViewZonesContextMenu.IsOpen = true;
    }

    private void CallHideAllZoningHatch(object sender, RoutedEventArgs e)
    {
        if (DataContext is BrowserPaletteViewModelBase viewModel) viewModel.HideAllHatches();
    }

    private void CallShowAllZoningHatch(object sender, RoutedEventArgs e)
    {
        if (DataContext is BrowserPaletteViewModelBase viewModel) viewModel.ShowAllHatches();
    }

    private void ClickOnEditButtonPlanMaster(object sender, RoutedEventArgs e)
    {
        var selectedButton = (Button)sender;

        PlanContextMenu.DataContext = selectedButton.DataContext;
        if (!PlanContextMenu.IsOpen) PlanContextMenu.IsOpen = true;
        // Marking the click handled stops it from bubbling to the row, where it could change the
        // selection or start other handling while the menu opens.
        e.Handled = true;
    }

    private void ClickOnLayerButton(object sender, RoutedEventArgs e)
    {
        var selectedButton = (Button)sender;

        // Layer menus come from resources rather than being attached to each button, so one shared
        // instance is re-pointed at the clicked layer each time.
        var model = (ContextMenu)FindResource("LayerContextMenu");
        model.DataContext = selectedButton.DataContext;
        if (!model.IsOpen) model.IsOpen = true;
        e.Handled = true;
    }

    private void ClickOnMasterLayerButton(object sender, RoutedEventArgs e)
    {
        var selectedButton = (Button)sender;

        var model = (ContextMenu)FindResource("MasterLayerContextMenu");
        model.DataContext = selectedButton.DataContext;
        if (!model.IsOpen) model.IsOpen = true;
        e.Handled = true;
    }

    private void CallEditSourceFile(object sender, RoutedEventArgs e)
    {
        if (DataContext is BrowserPaletteViewModelBase viewModel) viewModel.EditSourceFile();
    }

    private void CallDeleteLayer(object sender, RoutedEventArgs e)
    {
        if (DataContext is BrowserPaletteViewModelBase viewModel)
        {
            // The menu item inherits the layer from the DataContext the menu was given when it
            // opened. Anything that is not a MasterLayer is treated as a SecondaryLayer.
            var data = ((MenuItem)sender).DataContext;

            if (data is MasterLayer master)
            {
                viewModel.DeleteLayer(master);
            }
            else
            {
                viewModel.DeleteLayer((SecondaryLayer)data);
            }
        }
    }

    private void CallRenameLayer(object sender, RoutedEventArgs e)
    {
        if (DataContext is BrowserPaletteViewModelBase viewModel)
        {
            var data = ((MenuItem)sender).DataContext;
            viewModel.RenameLayer((Layer)data);
        }
    }

    private void CallEditLayer(object sender, RoutedEventArgs e)
    {
        if (DataContext is BrowserPaletteViewModelBase viewModel)
        {
            var data = ((MenuItem)sender).DataContext;

            if (data is MasterLayer master)
            {
                viewModel.EditLayer(master);
            }
            else
            {
                viewModel.EditLayer((SecondaryLayer)data);
            }
        }
    }

    private void CallDuplicateFolder(object sender, RoutedEventArgs e)
    {
        if (DataContext is BrowserPaletteViewModelBase viewModel) viewModel.DuplicateFolder();
    }

    private void CallDuplicateCurrentFolder(object sender, RoutedEventArgs e)
    {
        if (DataContext is BrowserPaletteViewModelBase viewModel) viewModel.DuplicateCurrentFolder();
    }

    private void CallRenameCurrentLocalisation(object sender, RoutedEventArgs e)
    {
        if (DataContext is BrowserPaletteViewModelBase viewModel) viewModel.RenameCurrentLocalisation();
    }

    private void CallMoveCurrentLocalisation(object sender, RoutedEventArgs e)
    {
        if (DataContext is BrowserPaletteViewModelBase viewModel) viewModel.MoveCurrentLocalisation();
    }

    private void CallDeleteCurrentLocalisation(object sender, RoutedEventArgs e)
    {
        if (DataContext is BrowserPaletteViewModelBase viewModel) viewModel.DeleteCurrentLocalisation();
    }

    private void CallGotoLinkedPlan(object sender, RoutedEventArgs e)
    {
        if (DataContext is BrowserPaletteViewModelBase viewModel)
        {
            viewModel.GotoPlanFromZone(viewModel.SelectedLocation);
        }
    }

    private void CallGotoLinkedZone(object sender, RoutedEventArgs e)
    {
        if (DataContext is BrowserPaletteViewModelBase viewModel)
        {
            viewModel.GotoZoneFromPlan(viewModel.SelectedLocation);
        }
    }

    private void CallGotoLinkedZoneFromCurrentPlan(object sender, RoutedEventArgs e)
    {
        if (DataContext is BrowserPaletteViewModelBase viewModel)
        {
            viewModel.GotoZoneFromCurrentPlan();
        }
    }

    /// <summary>
    /// Every added or removed item must be a Localisation, or the cast throws.
    /// </summary>
    private void Selector_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        foreach (var added in e.AddedItems)
        {
            ((Localisation)added).Selected = true;
        }
        
        foreach (var removed in e.RemovedItems)
        {
            ((Localisation)removed).Selected = false;
        }
    }

    private void HandleDoubleClick(object sender, MouseButtonEventArgs e)
    {
        if (DataContext is BrowserPaletteViewModelBase viewModel) viewModel.MoveInsideFolder(viewModel.SelectedLocation, true);
    }

    /// <summary>
    /// Intercepts the mouse scroll wheel event on the list view so that it registers on the root browser palette vertical scroll and
    /// is able to fake the vertical scroll on list view.
    /// </summary>
    private void ListView_OnPreviewMouseWheel(object sender, MouseWheelEventArgs e)
    {
        if (e.Handled == false)
        {
            e.Handled = true;

            MouseWheelEventArgs eventArg = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta)
            {
                RoutedEvent = MouseWheelEvent,
                Source = sender
            };
            
            // The parent must be a UIElement. A null parent throws here instead of silently
            // dropping the scroll.
            var parent = ((Control)sender).Parent as UIElement;
            parent!.RaiseEvent(eventArg);
        }
    }

    private void CallSwitchToSearchMode(object sender, RoutedEventArgs e)
    {
        if (DataContext is BrowserPaletteViewModelBase viewModel) viewModel.SwitchToSearchMode(true);
    }

    private void CallCloseSearchMode(object sender, RoutedEventArgs e)
    {
        if (DataContext is BrowserPaletteViewModelBase viewModel)
        {
            viewModel.SwitchToSearchMode(false);
            // After leaving search mode, the filtered views are refreshed so items hidden by the
            // last search text reappear.
            RefreshFilters();
        }
    }

    /// <summary>
    /// The "all checked" state is re-evaluated before refreshing, together with the filter change.
    /// </summary>
    private void FilterValue_TextChanged(object sender, TextChangedEventArgs e)
    {
        if (DataContext is BrowserPaletteViewModelBase viewModel)
        {
            viewModel.TestAllChecked();
            RefreshFilters();
        }
    }

    /// <summary>
    /// Refresh re-runs a filter, so it is skipped when no filter is set on the default collection
    /// view.
    /// </summary>
    private void RefreshFilters()
    {
        var dataViewZones = CollectionViewSource.GetDefaultView(ZonesListView.ItemsSource);
        if (dataViewZones.Filter != null) dataViewZones.Refresh();

        var dataViewLocations = CollectionViewSource.GetDefaultView(LocalisationsListView.ItemsSource);
        if (dataViewLocations.Filter != null) dataViewLocations.Refresh();
    }

    /// <summary>
    /// Layout is updated before Focus because focus may not take on an element that has only just
    /// become visible and has not been laid out yet.
    /// </summary>
    private void LightSearchBoxFolder_OnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
        LightFolderSearchBox.UpdateLayout();
        LightFolderSearchBox.Focus();
    }

    private void DarkSearchBoxFolder_OnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
        DarkFolderSearchBox.UpdateLayout();
        DarkFolderSearchBox.Focus();
    }

    private void LightSearchBoxRoot_OnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
        LightRootSearchBox.UpdateLayout();
        LightRootSearchBox.Focus();
    }

    private void DarkSearchBoxRoot_OnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
        DarkRootSearchBox.UpdateLayout();
        DarkRootSearchBox.Focus();
    }

    private void CallPublishCurrentFolder(object sender, RoutedEventArgs e)
    {
        (DataContext as BrowserPaletteViewModelBase)?.PublishCurrentFolder();
    }

    private void CallPublishZones(object sender, RoutedEventArgs e)
    {
        (DataContext as BrowserPaletteViewModelBase)?.PublishCurrentZones();
    }
}
