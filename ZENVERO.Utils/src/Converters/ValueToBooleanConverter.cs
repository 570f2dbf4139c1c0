using System;
using System.Globalization;
using System.Windows.Data;

namespace ZENVERO.Utils.Converters
{
    /// <summary>
    /// Checks a radio or toggle button when the bound value equals the converter parameter, e.g.
    /// option 1 or 2 of a warning dialog, or True/False for one of two views.
    /// </summary>
    public class ValueToBooleanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value != null && string.Equals(value.ToString(), parameter?.ToString(), StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Checking sets the parameter; unchecking sets nothing, the other button's check does.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is not true)
            {
                return Binding.DoNothing;
            }
            return System.Convert.ChangeType(parameter, Nullable.GetUnderlyingType(targetType) ?? targetType, CultureInfo.InvariantCulture);
        }
    }
}
