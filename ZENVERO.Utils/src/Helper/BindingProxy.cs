/*
 * Exposes a single bindable Value dependency property on a Freezable. Declared as a resource, it
 * can take the inherited data context, which lets other bindings reach that value.
 */
using System.Windows;

namespace ZENVERO.Utils.Helper
{
    public class BindingProxy : Freezable
    {
        #region implement Freezable - do not remove

        /// <summary>
        /// Freezable requires this override so that cloning produces new BindingProxy instances.
        /// </summary>
        protected override Freezable CreateInstanceCore()
        {
            return new BindingProxy();
        }

        #endregion implement Freezable - do not remove

        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register("Value", typeof(object), typeof(BindingProxy), new PropertyMetadata(null));

        public object Value
        {
            get
            {
                return GetValue(ValueProperty);
            }
            set
            {
                SetValue(ValueProperty, value);
            }
        }
    }
}
