/*
 * Gives the count of visible observations, forms, or both for a Folder or Plan. The parameter
 * "observations", "formulaires" or "all" picks which count. Folder counts come from the folder
 * service, fetched from the IoC container on each call. Plan counts are read from the plan's own
 * properties. Any other parameter, or a value of another type, gives null.
 */
using Caliburn.Micro;
using ZENVERO.BusinessLogic.Services.Interfaces;
using ZENVERO.Models.Models;
using System;
using System.Windows.Data;

namespace ZENVERO.Utils.Converters
{
    public class LocalisationToNumberOfIssuesConverter : IValueConverter
    {
        /// <summary>
        /// Count the number of observations or forms in a Folder or Plan, or all.
        /// </summary>
        /// <param name="parameter"> Can be formulaires, observations, all. </param>
        /// <returns> The number of... or nothing. </returns>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The as-cast leaves textParameter null for a non-string parameter, and null matches
            // no branch below.
            var textParameter = parameter as string;
            if (value is Folder folder)
            {
                var folderService = IoC.Get<IFolderService>();
                // The tuple holds forms first and observations second, so this deconstruction
                // order must match the service's return order.
                var (nbForms, nbObservations) = folderService.ComputeNumberOfVisibleIssues(folder);

                if (textParameter == "observations")
                {
                    return nbObservations;
                }
                else if (textParameter == "formulaires")
                {
                    return nbForms;
                }
                else if (textParameter == "all")
                {
                    // Example: 3 observations and 2 forms give 5. A zero total is returned as 0,
                    // not null.
                    return nbObservations + nbForms;
                }
                else
                {
                    return null;
                }
            }
            else if (value is Plan plan)
            {
                if (textParameter == "observations")
                {
                    // No service call is made for plans; the counts are already stored on the
                    // Plan.
                    return plan.NumberOfVisibleObservations;
                }
                else if (textParameter == "formulaires")
                {
                    return plan.NumberOfVisibleForms;
                }
                else if (textParameter == "all")
                {
                    return plan.NumberOfVisibleForms + plan.NumberOfVisibleObservations;
                }
                else
                {
                    return null;
                }
            }
            return null;
        }

        /// <summary>
        /// Not implemented.
        /// </summary>
        /// <returns> N/A </returns>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
