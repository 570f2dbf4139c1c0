/*
 * Keeps the "no project" panel and the project grid visible or hidden to match the view model's
 * filtered project collection. Workspace selection, workspace clearing, the closed check box and
 * grid target updates all call FilterValue_TextChanged with null arguments to force this check
 * again. Button releases also store the click's screen position on the view model.
 */
using ZENVERO.BusinessLogic.Services;
using ZENVERO.BusinessLogic.Services.Interfaces;
using ZENVERO.CommonViews.ViewModels;
using ZENVERO.Languages.Services.Interfaces;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

namespace ZENVERO.CommonViews.Views
{
    /// <summary>
    /// Interaction logic for ProjectManagerView.xaml
    /// </summary>
    public partial class ProjectManagerView : Window
    {
        public ProjectManagerView()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
        }

        private void CallWorkspaceSelector(object sender, RoutedEventArgs e)
        {
            ((ProjectManagerViewModel)this.DataContext).GetSelectedWorkspaces();
            FilterValue_TextChanged(null,null);
        }
        private void CallClearSelectedWorkspaces(object sender, RoutedEventArgs e)
        {
            ((ProjectManagerViewModel)this.DataContext).ClearSelectedWorkspaces();
            FilterValue_TextChanged(null, null);
        }

        private void FilterValue_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Typed text changes return early unless their undo action is Clear; internal calls
            // pass a null e and always run the check.
            if (e != null &&  e.UndoAction != UndoAction.Clear) return; 
            var viewModel = ((ProjectManagerViewModel)this.DataContext);

            // Three states: with an organization error or no projects, both panels are hidden;
            // with no items source, only the empty panel is shown; otherwise the filter is applied
            // and the grid or the panel is shown depending on whether any project remains.
            if (viewModel.OrganizationError || !viewModel.WithProjects)
            {
                PanelNoProject.Visibility = Visibility.Collapsed;
                ProjectDataGrid.Visibility = Visibility.Collapsed;
            }
            else if (ProjectDataGrid.ItemsSource == null)
            {
                PanelNoProject.Visibility = Visibility.Visible;
                ProjectDataGrid.Visibility = Visibility.Collapsed;
            }
            else
            {
                viewModel.SetFilter();
                if (viewModel.ProjectCollectionView.IsEmpty)
                {
                    PanelNoProject.Visibility = Visibility.Visible;
                    ProjectDataGrid.Visibility = Visibility.Collapsed;
                }
                else
                {
                    PanelNoProject.Visibility = Visibility.Collapsed;
                    ProjectDataGrid.Visibility = Visibility.Visible;
                }
            }
        }

        private void Button_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            Point pos = e.GetPosition(this);
            // Adds the window's Left and Top to the window-relative point; a click at (10,20) in a
            // window at (100,200) gives (110,220).
            Point screenPos = new Point(pos.X + Left, pos.Y + Top);
            ((ProjectManagerViewModel)this.DataContext).ClickPosition = screenPos;
        }

        private void ProjectDataGrid_OnTargetUpdated(object? sender, DataTransferEventArgs e)
        {
            // SortDirection only sets the header's sort indicator. The collection filter is then
            // set and the visibility is checked again against the new data.
            ProjectDataGrid.Columns.Last().SortDirection = System.ComponentModel.ListSortDirection.Descending;
            ((ProjectManagerViewModel)this.DataContext).SetCollectionFilter();
            FilterValue_TextChanged(null, null); 
        }

        private void CheckBox_Closed_Click(object sender, RoutedEventArgs e)
        {
            FilterValue_TextChanged(null, null);
        }
    }
}
