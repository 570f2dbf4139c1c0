using System.Windows;

namespace ZENVERO.CommonViews.Views.Authentication
{
    /// <summary>
    /// Logique d'interaction pour LogoutView.xaml
    /// </summary>
    public partial class LogoutView : Window
    {
        public LogoutView()
        {
            InitializeComponent();
        }
    }
}
