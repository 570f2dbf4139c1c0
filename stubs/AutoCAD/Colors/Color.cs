// Part of the AutoCAD stand-in (stubs/AutoCAD): stands in for AutoCAD's .NET API, written from the project's callers.
using DrawingColor = System.Drawing.Color;

namespace Autodesk.AutoCAD.Colors
{
    /// <summary>Immutable colour with value equality: by layer, by block, an AutoCAD colour index or true colour.</summary>
    public sealed class Color : IEquatable<Color>
    {
        private readonly ColorMethod method;
        private readonly short index;
        private readonly byte red, green, blue;

        private Color(ColorMethod method, short index, byte red, byte green, byte blue)
        {
            this.method = method; this.index = index; this.red = red; this.green = green; this.blue = blue;
        }

        public static Color FromRgb(byte red, byte green, byte blue) => new Color(ColorMethod.ByColor, 0, red, green, blue);
        public static Color FromColor(DrawingColor color) => FromRgb(color.R, color.G, color.B);

        public static Color FromColorIndex(ColorMethod colorMethod, short colorIndex)
        {
            switch (colorMethod)
            {
                case ColorMethod.ByLayer: return new Color(ColorMethod.ByLayer, 256, 255, 255, 255);
                case ColorMethod.ByBlock: return new Color(ColorMethod.ByBlock, 0, 255, 255, 255);
                case ColorMethod.ByAci:
                    if (colorIndex == 256) return FromColorIndex(ColorMethod.ByLayer, 256);
                    if (colorIndex == 0) return FromColorIndex(ColorMethod.ByBlock, 0);
                    var (r, g, b) = AciToRgb(colorIndex);
                    return new Color(ColorMethod.ByAci, colorIndex, r, g, b);
                default: return new Color(colorMethod, colorIndex, 255, 255, 255);
            }
        }

        public ColorMethod ColorMethod => method;
        public short ColorIndex => index;
        public byte Red => red;
        public byte Green => green;
        public byte Blue => blue;
        public bool IsByLayer => method == ColorMethod.ByLayer;
        public bool IsByBlock => method == ColorMethod.ByBlock;
        public bool IsByAci => method == ColorMethod.ByAci;
        public bool IsByColor => method == ColorMethod.ByColor;
        public DrawingColor ColorValue => DrawingColor.FromArgb(red, green, blue);
        /// <summary>
        /// Gives the bare index number for colour indexes 1 to 7 as well, where AutoCAD's display
        /// name is a colour word such as red.
        /// </summary>
        public string ColorNameForDisplay => IsByLayer ? "BYLAYER" : IsByBlock ? "BYBLOCK" : IsByAci ? index.ToString() : $"{red},{green},{blue}";

        /// <summary>RGB of an AutoCAD colour index: 1-9 standard colours, 10-249 by hue and shade, 250-255 greys.</summary>
        private static (byte, byte, byte) AciToRgb(short i)
        {
            switch (i)
            {
                case 1: return (255, 0, 0);
                case 2: return (255, 255, 0);
                case 3: return (0, 255, 0);
                case 4: return (0, 255, 255);
                case 5: return (0, 0, 255);
                case 6: return (255, 0, 255);
                case 7: return (255, 255, 255);
                case 8: return (128, 128, 128);
                case 9: return (192, 192, 192);
            }
            if (i >= 250 && i <= 255)
            {
                var gray = (byte)(51 + (i - 250) * 204 / 5);
                return (gray, gray, gray);
            }
            if (i < 10 || i > 255) throw new ArgumentOutOfRangeException(nameof(i));
            double hue = (i - 10) / 10 * 15.0, value = new[] { 1.0, 0.65, 0.5, 0.3, 0.15 }[(i % 10) / 2], sat = i % 2 == 0 ? 1.0 : 0.5;
            double c = value * sat, x = c * (1 - Math.Abs(hue / 60 % 2 - 1)), m = value - c;
            var (r1, g1, b1) = hue < 60 ? (c, x, 0.0) : hue < 120 ? (x, c, 0.0) : hue < 180 ? (0.0, c, x) : hue < 240 ? (0.0, x, c) : hue < 300 ? (x, 0.0, c) : (c, 0.0, x);
            return ((byte)Math.Round((r1 + m) * 255), (byte)Math.Round((g1 + m) * 255), (byte)Math.Round((b1 + m) * 255));
        }

        public bool Equals(Color other) => other is not null && other.method == method && other.index == index && other.red == red && other.green == green && other.blue == blue;
        public override bool Equals(object obj) => Equals(obj as Color);
        public override int GetHashCode() => HashCode.Combine(method, index, red, green, blue);
        public static bool operator ==(Color a, Color b) => a is null ? b is null : a.Equals(b);
        public static bool operator !=(Color a, Color b) => !(a == b);
        public override string ToString() => ColorNameForDisplay;
    }
}
