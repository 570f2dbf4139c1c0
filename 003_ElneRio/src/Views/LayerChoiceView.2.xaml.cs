using System;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using ElneRio.ViewModels;

namespace ElneRio.Views;

/// <summary>
/// Logique d'interaction pour LayerChoiceView.xaml
/// </summary>
public partial class LayerChoiceView : Window
{
    /// <summary>
    /// Set while the view model changes the grid, so the selection events that those changes raise
    /// are ignored instead of looping back.
    /// </summary>
    private bool auto = false;
    public LayerChoiceView()
    {
        InitializeComponent();
    }

    private void Button_Click(object sender, RoutedEventArgs e)
    {
        ((LayerChoiceViewModel)DataContext).Ok();
    }

    private void Button_Click_1(object sender, RoutedEventArgs e)
    {
        ((LayerChoiceViewModel)DataContext).Abort();
    }

    /// <summary>
    /// A cell click toggles values. Column 1 is the row state and the other columns are toggled per
    /// cell. A row with an empty layer name acts as the header row, so its cells toggle the whole
    /// column, or everything when column 1 is clicked.
    /// </summary>
    private void DataGrid_SelectedCellsChanged(object sender, SelectedCellsChangedEventArgs e)
    {
        if (auto)
            return;

        var cells = e.AddedCells;
        if (cells.Count > 0)
        {
            var info = cells[0];
            var interval = info.Column.DisplayIndex;
            var dataRow = ((DataRowView)info.Item).Row;
            var _this = ((LayerChoiceViewModel)DataContext);
            var layerName = dataRow.ItemArray[0];
            var state = dataRow.ItemArray[1];
            // A non-bool state, such as DBNull, counts as false, so the toggle sets true.
            var boolState = state is bool ? (bool)state : false;
            // Clicks on the name column do nothing.
            if (interval == 0)
            {
                interval = 0;
            }
            else if (interval == 1 && string.IsNullOrEmpty(layerName.ToString()))
            {
                auto = true;
                _this.ChangeAll(!boolState);
                auto = false;
            }
            else if (interval == 1)
            {
                auto = true;
                _this.ChangeRow(layerName.ToString(), !boolState);
                auto = false;
            }
            else if (string.IsNullOrEmpty(layerName.ToString()))
            {
                auto = true;
                // This cast throws if the header-row cell of that column is not a bool.
                boolState = (bool)dataRow.ItemArray[interval];
                _this.ChangeCol(interval, !boolState);
                auto = false;
            }
            else
            {
                auto = true;
                // Cells without a bool value are left unchanged.
                if (dataRow.ItemArray[interval] is bool)
                    _this.ChangeCell(layerName.ToString(), interval);
                auto = false;
            }
        }
    }

    private void DataGrid_CurrentCellChanged(object sender, EventArgs e)
    {
    }
}
