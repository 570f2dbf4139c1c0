// Part of a stand-in for the WPF half of Caliburn.Micro (Caliburn.Micro.Platform), which is not served; written from its callers.
using System.ComponentModel;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace Caliburn.Micro
{
    /// <summary>
    /// Calls a method of the first DataContext, from the element upwards, that has it, when the element
    /// raises the event it is attached to. A Can… property of that target enables or disables the
    /// element. A returned Task runs as a coroutine, so its failure reaches Coroutine.Completed.
    /// </summary>
    public class ActionMessage
    {
        private static readonly MethodInfo OnEventMethod = typeof(ActionMessage).GetMethod(nameof(OnEvent), BindingFlags.NonPublic | BindingFlags.Instance);
        private INotifyPropertyChanged _guardTarget;

        public string MethodName { get; set; }

        /// <summary>
        /// The argument texts: $dataContext, $executionContext or $eventArgs.
        /// </summary>
        public List<string> Parameters { get; } = new List<string>();

        public FrameworkElement AssociatedObject { get; private set; }

        internal void Attach(FrameworkElement element, string eventName)
        {
            AssociatedObject = element;
            var eventInfo = element.GetType().GetEvent(eventName)
                ?? throw new ArgumentException(element.GetType().Name + " has no event " + eventName + ".");
            eventInfo.AddEventHandler(element, Delegate.CreateDelegate(eventInfo.EventHandlerType, this, OnEventMethod));
            element.Loaded += (_, _) => UpdateGuard();
            element.DataContextChanged += (_, _) => UpdateGuard();
        }

        private void OnEvent(object sender, EventArgs eventArgs)
        {
            Invoke(eventArgs);
        }

        protected virtual void Invoke(object eventArgs)
        {
            var target = FindTarget(out var method)
                ?? throw new InvalidOperationException("No target found for method " + MethodName + ".");
            // This stub always enforces the guard, so a false Can… value drops the call;
            // Caliburn.Micro blocks the call this way only when
            // ActionMessage.EnforceGuardsDuringInvocation is set, which is off by default.
            if (GuardAllows(target) == false)
            {
                return;
            }

            var context = new ActionExecutionContext { Source = AssociatedObject, EventArgs = eventArgs };
            var arguments = Parameters.Select(p => Argument(p.Trim(), context)).ToArray();
            object result;
            try
            {
                result = method.Invoke(target, arguments);
            }
            catch (TargetInvocationException ex)
            {
                ExceptionDispatchInfo.Capture(ex.InnerException).Throw();
                throw;
            }

            if (result is Task task)
            {
                Coroutine.BeginExecute(new[] { task.AsResult() }.AsEnumerable().GetEnumerator(),
                    new CoroutineExecutionContext { Source = AssociatedObject, Target = target });
            }
        }

        private object Argument(string text, ActionExecutionContext context)
        {
            switch (text.ToLowerInvariant())
            {
                case "$datacontext":
                    return AssociatedObject.DataContext;
                case "$executioncontext":
                    return context;
                case "$eventargs":
                    return context.EventArgs;
                default:
                    // Caliburn.Micro also accepts $source, $view, $this, literal values and
                    // element names as arguments; this stub throws on any text but these three.
                    throw new NotSupportedException("Unknown action argument " + text + ".");
            }
        }

        private object FindTarget(out MethodInfo method)
        {
            for (DependencyObject current = AssociatedObject; current != null; current = Parent(current))
            {
                var dataContext = (current as FrameworkElement)?.DataContext;
                method = dataContext?.GetType().GetMethods()
                    .FirstOrDefault(m => m.Name == MethodName && m.GetParameters().Length == Parameters.Count);
                if (method != null)
                {
                    return dataContext;
                }
            }
            method = null;
            return null;
        }

        private static DependencyObject Parent(DependencyObject current)
        {
            if (current is ContextMenu contextMenu)
            {
                return contextMenu.PlacementTarget;
            }
            var parent = current is Visual or Visual3D ? VisualTreeHelper.GetParent(current) : null;
            return parent ?? LogicalTreeHelper.GetParent(current);
        }

        private bool? GuardAllows(object target)
        {
            // Only a Can… property counts as a guard in this stub, while Caliburn.Micro also takes
            // a Can… method.
            return target.GetType().GetProperty("Can" + MethodName)?.GetValue(target) as bool?;
        }

        private void UpdateGuard()
        {
            var target = FindTarget(out _);
            if (_guardTarget != null)
            {
                _guardTarget.PropertyChanged -= OnGuardTargetPropertyChanged;
            }
            _guardTarget = target as INotifyPropertyChanged;
            if (_guardTarget != null)
            {
                _guardTarget.PropertyChanged += OnGuardTargetPropertyChanged;
            }
            ApplyGuard(target);
        }

        private void OnGuardTargetPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (string.IsNullOrEmpty(e.PropertyName) || e.PropertyName == "Can" + MethodName)
            {
                AssociatedObject.Dispatcher.BeginInvoke(new Action(() => ApplyGuard(sender)));
            }
        }

        private void ApplyGuard(object target)
        {
            var allows = target == null ? null : GuardAllows(target);
            if (allows.HasValue)
            {
                AssociatedObject.IsEnabled = allows.Value;
            }
        }
    }
}
