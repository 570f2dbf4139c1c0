// Part of a stand-in for the WPF half of Caliburn.Micro (Caliburn.Micro.Platform), which is not served; written from its callers.
using System.Windows;

namespace Caliburn.Micro
{
    /// <summary>
    /// Message.Attach="[Event Loaded] = [Action Initialize]; [Event KeyDown] = [Action OnKey($executionContext)]"
    /// hooks each action to its event (Click when no event is named).
    /// </summary>
    public static class Message
    {
        public static readonly DependencyProperty AttachProperty = DependencyProperty.RegisterAttached(
            "Attach", typeof(string), typeof(Message), new PropertyMetadata(null, OnAttachChanged));

        public static string GetAttach(DependencyObject d)
        {
            return (string)d.GetValue(AttachProperty);
        }

        public static void SetAttach(DependencyObject d, string value)
        {
            d.SetValue(AttachProperty, value);
        }

        private static void OnAttachChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue is not string text)
            {
                return;
            }
            if (d is not FrameworkElement element)
            {
                throw new NotSupportedException("Message.Attach is read on FrameworkElements only, not on " + d.GetType().Name + ".");
            }
            foreach (var (eventName, message) in Parser.Parse(element, text))
            {
                message.Attach(element, eventName);
            }
        }
    }
}
