/*
 * Shows a CommonEntity by its Name and appends a translated marker when it is disabled. Null and
 * other types display as an empty string. The language service is resolved once, in the
 * constructor, so the IoC container must be ready before the converter is created.
 */
using Caliburn.Micro;
using ZENVERO.Languages.Services.Interfaces;
using ZENVERO.Models.Models;
using System;
using System.Globalization;
using System.Windows.Data;

namespace ZENVERO.Utils.Converters
{
    public class EntityToStringConverter : IValueConverter
    {
        private readonly IMultiLanguagesService _multiLanguagesService;

        public EntityToStringConverter()
        {
            _multiLanguagesService = IoC.Get<IMultiLanguagesService>();
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var entity = value as CommonEntity;
            if (entity == null)
            {
                return "";
            }

            if (!entity.Enabled)
            {
                // Example: a disabled entity named "A" gives "A", a space, then the text for
                // palet.LastModif.disabled.
                return entity.Name + " " + _multiLanguagesService.GetString("palet.LastModif.disabled");
            }

            return entity.Name;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
