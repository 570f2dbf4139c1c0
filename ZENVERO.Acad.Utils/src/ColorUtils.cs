/*
 * Converts colours between RGB and HSL, and parses colour and opacity values written as text.
 */
using System;
using System.Linq;
using Autodesk.AutoCAD.Colors;

namespace ZENVERO.Acad.Utils;

public static class ColorUtils
{
    public static double[] RgbToHslConverter(Color inputColor)
    {
        return RgbToHslConverter(inputColor.ColorValue.R, inputColor.ColorValue.G, inputColor.ColorValue.B);
    }

    /// <summary>
    /// Returns hue in degrees, then lightness, then saturation. Lightness is computed here from the
    /// channel extremes and rounded to two decimals, e.g. (255, 0, 0) gives (255 + 0) / 510 = 0.5;
    /// hue and saturation come from the System.Drawing colour.
    /// </summary>
    public static double[] RgbToHslConverter(int red, int green, int blue)
    {
        var systemColor = Color.FromRgb((byte)red, (byte)green, (byte)blue);
        var result = new double[3];
        var fMax = Math.Max(Math.Max(red, green), blue);
        var fMin = Math.Min(Math.Min(red, green), blue);
        var fLum = (fMax + fMin) / 510.0;
        fLum = Math.Round(100 * fLum) / 100;
        result[0] = systemColor.ColorValue.GetHue();
        result[1] = fLum;
        result[2] = systemColor.ColorValue.GetSaturation();
        return result;
    }

    /// <summary>
    /// Hue is in degrees; saturation and lightness run 0 to 1. A hue outside 0 to 360 matches no
    /// branch, so every channel equals the grey offset m. Example: hue 0, saturation 1, lightness
    /// 0.5 gives c = 1, x = 0, m = 0 and returns (255, 0, 0).
    /// </summary>
    public static double[] HslToRgbConverter(float hue, float saturation, float lightness)
    {
        float red = 0;
        float green = 0;
        float blue = 0;
        var c = (1 - Math.Abs(2 * lightness - 1)) * saturation;
        var x = c * (1 - Math.Abs(hue / 60 % 2 - 1));
        var m = (lightness - c / 2) * 255;
        if (hue >= 0f && hue <= 60f)
        {
            red = 255 * c;
            green = 255 * x;
            blue = 0;
        }
        else if (hue >= 60f && hue < 120f)
        {
            red = 255 * x;
            green = 255 * c;
            blue = 0;
        }
        else if (hue >= 120f && hue < 180f)
        {
            red = 0;
            green = 255 * c;
            blue = 255 * x;
        }
        else if (hue >= 180f && hue < 240f)
        {
            red = 0;
            green = 255 * x;
            blue = 255 * c;
        }
        else if (hue >= 240f && hue < 300f)
        {
            red = 255 * x;
            green = 0;
            blue = 255 * c;
        }
        else if (hue >= 300f && hue < 360f)
        {
            red = 255 * c;
            green = 0;
            blue = 255 * x;
        }

        red += m;
        green += m;
        blue += m;

        return new[] { Math.Round(red), Math.Round(green), Math.Round(blue) };
    }

    public static byte GetTransparencyRateFromOpacityString(string values)
    {
        // Maps an opacity percentage to a transparency byte: "100" gives 0, "0" gives 255, and
        // "50" gives 127.5, truncated to 127.
        return (byte)(255 - byte.Parse(values) * 2.55);
    }

    public static byte[] GetRgbColorFromString(string values)
    {
        // Expects comma-separated values such as "255,128,0"; any part that is not a number from 0
        // to 255 makes byte.Parse throw.
        return values.Split(',').Select(byte.Parse).ToArray();
    }
}
