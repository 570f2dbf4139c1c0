/*
 * Turns a Folder or Plan into a translated type label. A Folder gets one fixed label. A Plan
 * combines a BIM-or-plan label with a label chosen by IsFromGed, joined by a space. Null and other
 * types give null. The language service comes from the IoC container on each conversion.
 */
using Caliburn.Micro;
using ZENVERO.Languages.Services.Interfaces;
using ZENVERO.Models.Models;
using System;
using System.Windows.Data;

namespace ZENVERO.Utils.Converters
{
    public class LocalisationToLocalisationTypeConverter : IValueConverter
    {
        /// <summary>
        /// Convert Folder or Plan to LocalisationType.
        /// </summary>
        /// <param name="value"> The value to be converted i.e. The Object. </param>
        /// <param name="targetType"> Unused. </param>
        /// <param name="parameter"> Unused. </param>
        /// <param name="culture"> Unused. </param>
        /// <returns></returns>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null)
            {
                return null;
            }

            // This is resolved after the null check, so a null value never touches the container.
            var multiLanguage = IoC.Get<IMultiLanguagesService>();
            if (value is Folder)
            {
                return multiLanguage.GetString("plans.zoning.folder_type");
            }
            else if (value is Plan localisation)
            {
                string localisationType = "";
                string isFromGed = "";
                // The comparison ignores case, so "BIM" and "Bim" also match. Any other PlanType
                // gets the plan label.
                if (localisation.PlanType.Equals("bim", StringComparison.InvariantCultureIgnoreCase))
                {
                    localisationType = multiLanguage.GetString("plans.zoning.bim_type");
                }
                else
                {
                    localisationType = multiLanguage.GetString("plans.zoning.plan_type");
                }
                if (localisation.IsFromGed)
                {
                    isFromGed = multiLanguage.GetString("label_plan_ged_yes");
                }
                else
                {
                    isFromGed = multiLanguage.GetString("label_plan_ged_no");
                }
                // Example: a BIM plan with IsFromGed true gives the bim_type text, a space, then
                // the label_plan_ged_yes text.
                return localisationType + " " + isFromGed;
            }
            // This is reached only for values that are neither Folder nor Plan.
            return null;
        }

        /// <summary>  ========== NOT IMPLEMENTED ==========  </summary>
        /// <returns> N/A </returns>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
