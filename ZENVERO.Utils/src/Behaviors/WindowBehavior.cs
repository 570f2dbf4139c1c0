/*
 * Attached DialogResult property that lets a binding close a window. When the value changes on a
 * window, a modal window receives it as its DialogResult, while a non-modal window is simply
 * closed and the value ignored.
 */
using System.Windows;

using ZENVERO.Utils.Extensions;

namespace ZENVERO.Utils.Behaviors
{
    public class WindowBehavior : StyleBehavior<Window, WindowBehavior>
    {
        #region DialogResult

        /// <summary>
        /// The callback fires only when the value changes, so setting the same value twice does
        /// nothing the second time.
        /// </summary>
        public static readonly DependencyProperty DialogResultProperty = DependencyProperty.RegisterAttached(
            "DialogResult", typeof (bool?), typeof (WindowBehavior),
            new PropertyMetadata(null, OnDialogResultChanged));

        public static bool? GetDialogResult(DependencyObject dependencyObject)
        {
            return (bool?) dependencyObject.GetValue(DialogResultProperty);
        }

        private static void OnDialogResultChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            var window = dependencyObject as Window;
            if (window != null)
            {
                if (window.IsModal())
                {
                    // In WPF, assigning DialogResult to a shown modal window closes it and returns
                    // the value from ShowDialog.
                    window.DialogResult = (bool?) dependencyPropertyChangedEventArgs.NewValue;
                }
                else
                {
                    // WPF throws if DialogResult is set on a window that was not shown modally, so
                    // it is closed instead.
                    window.Close();
                }
            }
        }

        public static void SetDialogResult(DependencyObject dependencyObject, bool? value)
        {
            dependencyObject.SetValue(DialogResultProperty, value);
        }

        #endregion
    }
}
