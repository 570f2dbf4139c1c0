// Part of a stand-in for the WPF half of Caliburn.Micro (Caliburn.Micro.Platform), which is not served; written from its callers.
using System.Windows;

namespace Caliburn.Micro
{
    public static class ViewModelBinder
    {
        /// <summary>
        /// Makes the model the view's DataContext, and gives every named element with a Click event
        /// whose name is a parameterless method of the model that action (with its Can… guard), unless
        /// the element attaches messages of its own.
        /// </summary>
        public static void Bind(object viewModel, DependencyObject view, object context)
        {
            if (view is not FrameworkElement element)
            {
                return;
            }
            element.DataContext = viewModel;

            var methods = viewModel.GetType().GetMethods().Where(m => m.GetParameters().Length == 0).Select(m => m.Name).ToHashSet();
            foreach (var named in NamedElements(element))
            {
                if (methods.Contains(named.Name) && Message.GetAttach(named) == null && named.GetType().GetEvent("Click") != null)
                {
                    Parser.InterpretMessageText(named, named.Name).Attach(named, "Click");
                }
            }
        }

        private static IEnumerable<FrameworkElement> NamedElements(DependencyObject parent)
        {
            foreach (var child in LogicalTreeHelper.GetChildren(parent).OfType<DependencyObject>())
            {
                if (child is FrameworkElement element && !string.IsNullOrEmpty(element.Name))
                {
                    yield return element;
                }
                foreach (var descendant in NamedElements(child))
                {
                    yield return descendant;
                }
            }
        }
    }
}
