/*
 * Forwards the checked and unchecked events of a check box to the ModuleChoiceViewModel's CheckAll
 * and UnCheckAll.
 */
using ZENVERO.CommonViews.ViewModels;
using System.Windows;
using System.Windows.Controls;

namespace ZENVERO.CommonViews.Views
{
    /// <summary>
    /// Interaction logic for ModuleChoiceView.xaml
    /// </summary>
    public partial class ModuleChoiceView : Window
    {
        public ModuleChoiceView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Assumes the DataContext is a ModuleChoiceViewModel; the cast throws for any other type.
        /// </summary>
        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            ((ModuleChoiceViewModel)DataContext).CheckAll();
        }

        private void CheckBox_UnChecked(object sender, RoutedEventArgs e)
        {
            ((ModuleChoiceViewModel)DataContext).UnCheckAll();
        }
    }
}
