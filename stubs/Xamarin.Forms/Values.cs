// Stand-in for Xamarin.Forms' value types: Color, Thickness, GridLength, LayoutOptions, Keyboard and their converters.
using System;
using System.Globalization;

namespace Xamarin.Forms
{
    /// <summary>
    /// Imitates the Xamarin.Forms value types and their string converters with small immutable
    /// structs and enums. Colour channels are clamped to 0–1, except for Default, which keeps -1 in
    /// every channel.
    /// </summary>
    public struct Color
    {
        public double R { get; }
        public double G { get; }
        public double B { get; }
        public double A { get; }

        public Color(double r, double g, double b) : this(r, g, b, 1) { }

        public Color(double r, double g, double b, double a)
        {
            R = Clamp(r); G = Clamp(g); B = Clamp(b); A = Clamp(a);
        }

        Color(double r, double g, double b, double a, bool unclamped)
        {
            R = r; G = g; B = b; A = a;
        }

        static double Clamp(double v) => v < 0 ? 0 : v > 1 ? 1 : v;

        public static Color Default => new Color(-1, -1, -1, -1, true);
        public static Color Transparent => new Color(1, 1, 1, 0);
        public static Color White => FromHex("#FFFFFF");
        public static Color Black => FromHex("#000000");
        public static Color Gray => FromHex("#808080");
        public static Color DimGray => FromHex("#696969");
        public static Color LightGray => FromHex("#D3D3D3");
        public static Color Yellow => FromHex("#FFFF00");
        public static Color Red => FromHex("#FF0000");
        public static Color Green => FromHex("#008000");
        public static Color Blue => FromHex("#0000FF");

        public static Color FromRgb(double r, double g, double b) => new Color(r, g, b);

        public static Color FromRgb(int r, int g, int b) => new Color(r / 255.0, g / 255.0, b / 255.0);

        // "#RGB", "#RRGGBB" or "#AARRGGBB"; anything else is not a colour.
        public static Color FromHex(string hex)
        {
            string h = (hex ?? "").Trim().TrimStart('#');
            if (h.Length == 3)
                h = "" + h[0] + h[0] + h[1] + h[1] + h[2] + h[2];
            if (h.Length == 6)
                h = "FF" + h;
            // Xamarin.Forms returns Color.Default for a string it can't read and also accepts
            // four-digit #ARGB. This stub throws ArgumentException for anything but three, six or
            // eight hex digits.
            if (h.Length != 8 || !uint.TryParse(h, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out uint argb))
                throw new ArgumentException("Not a hex colour: " + hex);
            return new Color(((argb >> 16) & 255) / 255.0, ((argb >> 8) & 255) / 255.0, (argb & 255) / 255.0, (argb >> 24) / 255.0);
        }

        public static bool operator ==(Color a, Color b) => a.R == b.R && a.G == b.G && a.B == b.B && a.A == b.A;
        public static bool operator !=(Color a, Color b) => !(a == b);
        public override bool Equals(object obj) => obj is Color c && c == this;
        public override int GetHashCode() => (R, G, B, A).GetHashCode();
    }

    public struct Thickness
    {
        public double Left { get; }
        public double Top { get; }
        public double Right { get; }
        public double Bottom { get; }

        public Thickness(double uniform) : this(uniform, uniform, uniform, uniform) { }
        public Thickness(double horizontal, double vertical) : this(horizontal, vertical, horizontal, vertical) { }
        public Thickness(double left, double top, double right, double bottom)
        {
            Left = left; Top = top; Right = right; Bottom = bottom;
        }

        public static implicit operator Thickness(double uniform) => new Thickness(uniform);

        internal static Thickness Parse(string s)
        {
            var p = Array.ConvertAll(s.Split(','), v => double.Parse(v, CultureInfo.InvariantCulture));
            return p.Length == 1 ? new Thickness(p[0]) : p.Length == 2 ? new Thickness(p[0], p[1]) : new Thickness(p[0], p[1], p[2], p[3]);
        }
    }

    public enum GridUnitType { Absolute, Star, Auto }

    public struct GridLength
    {
        public double Value { get; }
        public GridUnitType GridUnitType { get; }

        public GridLength(double value) : this(value, GridUnitType.Absolute) { }
        public GridLength(double value, GridUnitType type)
        {
            Value = value; GridUnitType = type;
        }

        public static GridLength Auto => new GridLength(1, GridUnitType.Auto);
        public static GridLength Star => new GridLength(1, GridUnitType.Star);
    }

    public enum LayoutAlignment { Start, Center, End, Fill }

    public struct LayoutOptions
    {
        public LayoutAlignment Alignment { get; }
        public bool Expands { get; }

        public LayoutOptions(LayoutAlignment alignment, bool expands)
        {
            Alignment = alignment; Expands = expands;
        }

        public static readonly LayoutOptions Start = new LayoutOptions(LayoutAlignment.Start, false);
        public static readonly LayoutOptions Center = new LayoutOptions(LayoutAlignment.Center, false);
        public static readonly LayoutOptions End = new LayoutOptions(LayoutAlignment.End, false);
        public static readonly LayoutOptions Fill = new LayoutOptions(LayoutAlignment.Fill, false);
        public static readonly LayoutOptions FillAndExpand = new LayoutOptions(LayoutAlignment.Fill, true);
    }

    public class Keyboard
    {
        Keyboard() { }
        public static Keyboard Default { get; } = new Keyboard();
        public static Keyboard Numeric { get; } = new Keyboard();
    }

    public enum TextAlignment { Start, Center, End }
    public enum LineBreakMode { NoWrap, WordWrap, CharacterWrap, HeadTruncation, TailTruncation, MiddleTruncation }
    public enum StackOrientation { Vertical, Horizontal }
    public enum NamedSize { Default, Micro, Small, Medium, Large }

    public abstract class TypeConverter
    {
        public abstract object ConvertFromInvariantString(string value);
    }

    public class GridLengthTypeConverter : TypeConverter
    {
        public override object ConvertFromInvariantString(string value)
        {
            string v = value.Trim();
            if (v == "Auto")
                return GridLength.Auto;
            if (v.EndsWith("*"))
                return new GridLength(v == "*" ? 1 : double.Parse(v.TrimEnd('*'), CultureInfo.InvariantCulture), GridUnitType.Star);
            return new GridLength(double.Parse(v, CultureInfo.InvariantCulture));
        }
    }

    public class FontSizeConverter : TypeConverter
    {
        public override object ConvertFromInvariantString(string value)
        {
            if (double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out double size))
                return size;
            // Named sizes map to fixed values here, while Xamarin.Forms asks the running platform
            // for them.
            switch ((NamedSize)Enum.Parse(typeof(NamedSize), value))
            {
                case NamedSize.Micro: return 10d;
                case NamedSize.Small: return 14d;
                case NamedSize.Medium: return 17d;
                case NamedSize.Large: return 22d;
                default: return 14d;
            }
        }
    }

    public abstract class ImageSource : Element { }

    public class FileImageSource : ImageSource
    {
        public string File { get; set; }
    }
}
