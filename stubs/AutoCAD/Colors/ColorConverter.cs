// Part of the AutoCAD stand-in (stubs/AutoCAD): stands in for AutoCAD's .NET API, written from the project's callers.
using System.ComponentModel;
using System.Globalization;

namespace Autodesk.AutoCAD.Colors
{
    /// <summary>Converts "r,g,b" strings (and colour index numbers) to colours.</summary>
    public class ColorConverter : TypeConverter
    {
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType) => sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            if (value is not string s) return base.ConvertFrom(context, culture, value);
            var parts = s.Split(',');
            if (parts.Length == 3)
                return Color.FromRgb(byte.Parse(parts[0].Trim(), CultureInfo.InvariantCulture), byte.Parse(parts[1].Trim(), CultureInfo.InvariantCulture), byte.Parse(parts[2].Trim(), CultureInfo.InvariantCulture));
            if (s.Trim().Equals("BYLAYER", StringComparison.OrdinalIgnoreCase)) return Color.FromColorIndex(ColorMethod.ByLayer, 256);
            if (s.Trim().Equals("BYBLOCK", StringComparison.OrdinalIgnoreCase)) return Color.FromColorIndex(ColorMethod.ByBlock, 0);
            return Color.FromColorIndex(ColorMethod.ByAci, short.Parse(s.Trim(), CultureInfo.InvariantCulture));
        }
    }
}
