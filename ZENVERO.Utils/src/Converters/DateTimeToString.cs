/*
 * Formats a DateTime for display in the UI culture's full date-time pattern, with abbreviated
 * month names and the weekday removed. UTC values are shifted to local time first. A null value
 * becomes a translated string when the parameter is a string key, and stays null otherwise.
 */
using ZENVERO.Languages.Services.Interfaces;
using System;
using System.Globalization;
using System.Windows.Data;

namespace ZENVERO.Utils.Converters
{
    public class DateTimeToString : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {

            var dateText = "";
            if (value == null)
            {
                // check if null is for a language
                if(parameter is string codeLanguage)
                {
                    // The parameter itself is the translation key. It is looked up through the IoC
                    // container on every call.
                    return Caliburn.Micro.IoC.Get<IMultiLanguagesService>().GetString(parameter.ToString());
                }
                else
                {
                    // for the list in login screen, if it is null, then we want to keep it as null
                    return null;
                }
            }
            if (value is DateTime dateTime)
            {
                // Only UTC values are converted. Local and Unspecified values are formatted
                // unchanged.
                if(dateTime.Kind == DateTimeKind.Utc)
                {
                    dateTime = dateTime.ToLocalTime();
                }

                // CurrentCulture becomes CurrentUICulture
                string pattern = CultureInfo.CurrentUICulture.DateTimeFormat.FullDateTimePattern;
                pattern = pattern.Replace("MMMM", "MMM");
                // "dddd," is removed before "dddd" so the weekday's trailing comma goes too. For
                // example, "dddd, MMMM d, yyyy h:mm:ss tt" becomes " MMM d, yyyy h:mm:ss tt".
                pattern = pattern.Replace("dddd,", "");
                pattern = pattern.Replace("dddd", "");
                dateText = dateTime.ToString(pattern, CultureInfo.CurrentUICulture);
            }

            // A non-null value that is not a DateTime returns the empty string.
            return dateText;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
