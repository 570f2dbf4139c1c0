/*
 * Base for Caliburn.Micro view models that show themselves through the injected window manager. A
 * view model can open as a window, as a modal dialog, or as a window on its own STA thread,
 * optionally at a given top-left position. The dialog methods block on the asynchronous call until
 * the dialog closes and then return its result. Setting DialogResult raises change notification.
 */
using Caliburn.Micro;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace ZENVERO.Utils.ViewModels
{
    public abstract class ViewModelBase : PropertyChangedBase
    {
        private readonly IWindowManager _windowManager;
        private bool? _dialogResult;

        protected ViewModelBase(IWindowManager windowManager)
        {
            _windowManager = windowManager;
        }

        public bool? DialogResult
        {
            get { return _dialogResult; }
            set
            {
                _dialogResult = value;
                OnPropertyChanged("DialogResult");
            }
        }

        /// <summary>
        /// CallerMemberName fills in the calling property's name, so a setter can call
        /// OnPropertyChanged() with no argument.
        /// </summary>
        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            base.OnPropertyChanged(new PropertyChangedEventArgs(propertyName));
        }

        public void Show()
        {
            // The returned task is not awaited, so Show returns without waiting for the window.
            _windowManager.ShowWindowAsync(this);
        }

        public void Show(int top, int left)
        {
            var settingsForWindowPosition = SettingsForWindowPosition(top, left);
            _windowManager.ShowWindowAsync(this, null, settingsForWindowPosition);
        }

        public bool? ShowDialog()
        {
            // Result blocks the calling thread until the dialog closes.
            return _windowManager.ShowDialogAsync(this).Result;
        }

        public bool? ShowDialog(int top, int left)
        {
            var settingsForWindowPosition = SettingsForWindowPosition(top, left);
            return _windowManager.ShowDialogAsync(this, null, settingsForWindowPosition).Result;
        }

        public void ShowInNewThread()
        {
            var t = new System.Threading.Thread(ShowInNewThreadStartingPoint);
            t.SetApartmentState(System.Threading.ApartmentState.STA);// needs to be STA or throws exception
            t.Start();
        }

        private void ShowInNewThreadStartingPoint()
        {
            Show();
            // Ends this thread's message loop once the window shown above is closed.
            foreach (System.Windows.PresentationSource source in System.Windows.PresentationSource.CurrentSources)
            {
                // CheckAccess skips sources owned by other threads' dispatchers, so only windows
                // created on this thread get the shutdown handler.
                var window = source.CheckAccess() ? source.RootVisual as System.Windows.Window : null;
                if (window != null)
                {
                    window.Closed += (sender, args) => window.Dispatcher.BeginInvokeShutdown(System.Windows.Threading.DispatcherPriority.Background);
                }
            }
            // This call pumps messages for the new window and blocks until the handler above shuts
            // the dispatcher down, after which the thread exits.
            System.Windows.Threading.Dispatcher.Run();
        }

        private System.Collections.Generic.Dictionary<string, dynamic> SettingsForWindowPosition(int top, int left)
        {
            // The window manager applies these keys as Window properties. The Manual startup
            // location is needed because otherwise WPF ignores Top and Left.
            return new System.Collections.Generic.Dictionary<string, dynamic>
            {
                { "WindowStartupLocation", System.Windows.WindowStartupLocation.Manual },
                { "Top", top },
                { "Left", left }
            };
        }
    }
}
