// Part of a stand-in for the WPF half of Caliburn.Micro (Caliburn.Micro.Platform), which is not served; written from its callers.
using System.Reflection;
using System.Windows;
using System.Windows.Controls;

namespace Caliburn.Micro
{
    /// <summary>
    /// Finds a model's view by name: …ViewModels.XViewModel gives …Views.XView, looked up in the assemblies
    /// that the bootstrapper's SelectAssemblies gave.
    /// </summary>
    public static class ViewLocator
    {
        internal static readonly List<Assembly> Assemblies = new List<Assembly>();

        public static UIElement LocateForModel(object model, DependencyObject displayLocation, object context)
        {
            var modelName = model.GetType().FullName;
            var viewName = modelName.Replace(".ViewModels.", ".Views.");
            if (viewName.EndsWith("ViewModel"))
            {
                viewName = viewName.Substring(0, viewName.Length - "Model".Length);
            }

            var viewType = Assemblies.Select(a => a.GetType(viewName)).FirstOrDefault(t => t != null);
            if (viewType == null)
            {
                return new TextBlock { Text = "Cannot find view for " + modelName + "." };
            }
            return (UIElement)Activator.CreateInstance(viewType);
        }
    }
}
