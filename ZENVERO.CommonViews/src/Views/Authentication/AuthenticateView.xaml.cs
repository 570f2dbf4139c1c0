/*
 * Code-behind for the login window. When the window becomes visible it shows a topmost Splash
 * window, then closes it once the window's Loaded event fires. It copies the password box text
 * into the view model by hand, because PasswordBox.Password cannot be data-bound. It also moves
 * keyboard focus to the password box whenever a grid is shown.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ZENVERO.BusinessLogic.Services.Interfaces;
using ZENVERO.CommonViews.ViewModels;

namespace ZENVERO.CommonViews.Views.Authentication
{
    /// <summary>
    /// Logique d'interaction pour AuthenticateView.xaml
    /// </summary>
    public partial class AuthenticateView : Window
    {
        private Splash splash;

        public AuthenticateView()
        {
            InitializeComponent();
        }

        private void Window_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            try
            {
                // Any failure while creating or showing the splash is swallowed, so the login
                // window still opens without it.
                if ((bool) e.NewValue == true)
                {
                    splash = new Splash
                    {
                        Topmost = true
                    };
                    splash.Show();
                    splash.UpdateLayout();
                }
            }
            catch
            {
                // ignored
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            if (splash != null)
                splash.Close();
        }

        private void PasswordBox_PasswordChanged(object sender, RoutedEventArgs e)
        {
            // Resolved at run time: any DataContext with a writable Password string works, and one
            // without it throws.
            if (DataContext != null)
                ((dynamic)DataContext).Password = ((PasswordBox)sender).Password;
        }

        private void UIElement_OnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (sender is Grid currentGrid && currentGrid.Visibility == Visibility.Visible)
            {
                // ContextIdle defers the focus call until pending layout and rendering are done,
                // so the newly shown box can take focus.
                Dispatcher.BeginInvoke(
                    new Action(() => { Keyboard.Focus(this.PasswordBox); }),
                    System.Windows.Threading.DispatcherPriority.ContextIdle);
            }
        }
    }
}
