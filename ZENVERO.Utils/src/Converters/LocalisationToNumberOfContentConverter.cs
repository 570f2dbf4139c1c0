using ZENVERO.Models.Models;
using System;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Data;

namespace ZENVERO.Utils.Converters
{
    public class LocalisationToNumberOfContentConverter : IValueConverter
    {
        /// <summary>
        /// Count the number of Plans, Folders and Zones inside a folder.
        /// </summary>
        /// <param name="parameter"> Can be plans, folders, zones or anything else(All). </param>
        /// <returns> The number of subs by type or nothing. </returns>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is Folder folder)
            {
                int nbSub = 0;

                // A cast, not an "as", so a parameter that is not a string throws. A null
                // parameter falls through to the count of everything.
                var textParameter = (string)parameter;
                if (textParameter == "plans")
                {
                    // Compares exact types, so subclasses of Plan, Folder or Zone are not counted
                    // under their base name.
                    nbSub = folder.Locations.Count((l) => l.GetType() == typeof(Plan));
                }
                else if (textParameter == "folders")
                {
                    nbSub = folder.Locations.Count((l) => l.GetType() == typeof(Folder));
                }
                else if (textParameter == "zones")
                {
                    nbSub = folder.Locations.Count((l) => l.GetType() == typeof(Zone));
                }
                else if(textParameter == "!zones")
                {
                    // Counts everything except Zones, such as Plans and Folders, and anything
                    // else.
                    nbSub = folder.Locations.Count((l) => l.GetType() != typeof(Zone));
                }
                else
                {
                    nbSub = folder.Locations.Count();
                }

                // A zero count returns null so the binding can show nothing instead of "0".
                if (nbSub > 0)
                {
                    return nbSub;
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
