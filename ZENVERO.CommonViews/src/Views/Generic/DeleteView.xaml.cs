using System.Windows;

namespace ZENVERO.CommonViews.Views.Generic
{
    /// <summary>
    /// Logique d'interaction pour DeleteView.xaml
    /// </summary>
    public partial class DeleteView : Window
    {
        /// <summary>
        /// Delete confirmation window with no logic of its own.
        /// </summary>
        public DeleteView()
        {
            InitializeComponent();
        }
    }
}
