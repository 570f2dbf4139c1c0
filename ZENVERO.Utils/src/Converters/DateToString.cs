using ZENVERO.Languages.Services.Interfaces;
using System;
using System.Globalization;
using System.Windows.Data;

namespace ZENVERO.Utils.Converters
{
    public class DateToString : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {

            var dateText = "";
            // With a null value, a string parameter is treated as a language key and shown in
            // place of a date; with no parameter, null is kept.
            if (value == null)
            {
                // check if null is for a language
                if(parameter is string codeLanguage)
                {
                    return Caliburn.Micro.IoC.Get<IMultiLanguagesService>().GetString(parameter.ToString());
                }
                else
                {
                    // for the list in login screen, if it is null, then we want to keep it as null
                    return null;
                }
            }
            if (value is DateTime date)
            {
                // CurrentCulture becomes CurrentUICulture
                string pattern = CultureInfo.CurrentUICulture.DateTimeFormat.LongDatePattern;
                pattern = pattern.Replace("MMMM", "MMM");
                // The comma form is removed first; otherwise a lone comma would be left behind
                // after "dddd" was removed.
                pattern = pattern.Replace("dddd,", "");
                pattern = pattern.Replace("dddd", "");
                dateText = date.ToString(pattern, CultureInfo.CurrentUICulture);
            }

            return dateText;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
