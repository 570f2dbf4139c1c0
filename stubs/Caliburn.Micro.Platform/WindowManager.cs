// Part of a stand-in for the WPF half of Caliburn.Micro (Caliburn.Micro.Platform), which is not served; written from its callers.
using System.Windows;

namespace Caliburn.Micro
{
    public class WindowManager : IWindowManager
    {
        public Task<bool?> ShowDialogAsync(object rootModel, object context = null, IDictionary<string, object> settings = null)
        {
            // ShowDialog returns only when the window has closed, so the task is already complete.
            return Task.FromResult(CreateWindow(rootModel, context, settings).ShowDialog());
        }

        public Task ShowWindowAsync(object rootModel, object context = null, IDictionary<string, object> settings = null)
        {
            CreateWindow(rootModel, context, settings).Show();
            return Task.CompletedTask;
        }

        protected virtual Window CreateWindow(object rootModel, object context, IDictionary<string, object> settings)
        {
            var view = ViewLocator.LocateForModel(rootModel, null, context);
            ViewModelBinder.Bind(rootModel, view, context);
            // Unlike Caliburn.Micro's WindowManager, this stub neither activates and deactivates
            // the model along with the window nor binds the window's Title to the model's display
            // name.
            var window = view as Window ?? new Window { Content = view, SizeToContent = SizeToContent.WidthAndHeight };

            var application = Application.Current;
            if (application != null && application.Dispatcher.CheckAccess())
            {
                var owner = application.Windows.OfType<Window>().FirstOrDefault(w => w.IsActive && w != window);
                if (owner != null)
                {
                    window.Owner = owner;
                }
            }

            foreach (var setting in settings ?? new Dictionary<string, object>())
            {
                var property = window.GetType().GetProperty(setting.Key);
                if (property == null)
                {
                    continue;
                }
                var value = setting.Value;
                if (value != null && !property.PropertyType.IsInstanceOfType(value))
                {
                    value = Convert.ChangeType(value, property.PropertyType);
                }
                property.SetValue(window, value);
            }

            return window;
        }
    }
}
