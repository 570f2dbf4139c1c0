/*
 * Turns a cell selection in the layer grid into a toggle on LayerChoiceViewModel. In each row the
 * first value is a name and the second a flag. A row with an empty name stands for whole columns,
 * and column 1 acts as the row-wide switch. The two buttons forward to Ok and Abort.
 */
using System.Data;
using System.Windows;
using System.Windows.Controls;
using ElneRio.ViewModels;
using ListBox = System.Windows.Controls.ListBox;
using UserControl = System.Windows.Controls.UserControl;

namespace ElneRio.Views
{
    /// <summary>
    /// Logique d'interaction pour LayerChoiceView.xaml
    /// </summary>
    public partial class LayerChoiceView : Window
    {
        /// <summary>
        /// Set while the view model is being changed, so selection events raised during that change
        /// return at once instead of toggling again.
        /// </summary>
        private bool auto;
        public LayerChoiceView()
        {
            this.InitializeComponent();
        }
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            LayerChoiceViewModel layerChoiceViewModel = (LayerChoiceViewModel)this.DataContext;
            layerChoiceViewModel.Ok();
        }
        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            LayerChoiceViewModel layerChoiceViewModel = (LayerChoiceViewModel)this.DataContext;
            layerChoiceViewModel.Abort();
        }
        /// <summary>
        /// Only the first newly selected cell counts, and column 0 does nothing. Column 1 sends the
        /// negated flag to all rows when the name is empty, and to that row otherwise. Any other
        /// column negates that cell for its whole column when the name is empty; otherwise it
        /// toggles just that cell if it holds a bool. A DBNull name prints as empty. DisplayIndex
        /// is used to index ItemArray, so the columns must keep the row's order.
        /// </summary>
        private void DataGrid_SelectedCellsChanged(object sender, SelectedCellsChangedEventArgs e)
        {
            if (auto)
            {
                return;
            }
            var list = e.AddedCells;
            if (list.Count > 0)
            {
                var cell = list[0];
                int col = cell.Column.DisplayIndex;
                var values = ((DataRowView)cell.Item).Row;

                LayerChoiceViewModel layerChoiceViewModel = (LayerChoiceViewModel)this.DataContext;
                var value = values.ItemArray[0];
                var valuei = values.ItemArray[1];
                // A non-bool second value, such as DBNull, counts as false, so the toggle sends
                // true.
                bool posted;
                if (valuei is bool)
                {
                    posted = (bool)valuei;
                } else
                {
                    posted = false;
                }
                if (col == 0 )
                {
                    return;
                }
                else if (col == 1 && (string.IsNullOrEmpty(value.ToString())))
                {
                    auto = true;
                    layerChoiceViewModel.ChangeAll(!posted);
                    auto = false;
                }
                else if (col == 1)
                {
                    auto = true;
                    layerChoiceViewModel.ChangeRow(value.ToString(), !posted);
                    auto = false;
                }
                else if (string.IsNullOrEmpty(value.ToString()))
                {
                    auto = true;
                    posted = (bool)values.ItemArray[col];
                    layerChoiceViewModel.ChangeCol(col, !posted);
                    auto = false;
                }
                else
                {
                    auto = true;
                    if (values.ItemArray[col] is bool)
                    {
                        layerChoiceViewModel.ChangeCell(value.ToString(), col);
                    }   
                    auto = false;
                }
            }
        }

        private void DataGrid_CurrentCellChanged(object sender, System.EventArgs e)
        {
            
        }
    }
}
