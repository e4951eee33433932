// Stand-in for Xamarin.Forms.Core value types, enums and their XAML type converters.
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace Xamarin.Forms
{
    [TypeConverter(typeof(ColorTypeConverter))]
    public struct Color
    {
        /// <summary>
        /// Components are stored as given, with no clamping; Xamarin.Forms clamps each one to the
        /// range 0 to 1.
        /// </summary>
        public Color(double r, double g, double b, double a) { R = r; G = g; B = b; A = a; _set = true; }
        public Color(double r, double g, double b) : this(r, g, b, 1) { }
        readonly bool _set;
        public double R { get; }
        public double G { get; }
        public double B { get; }
        public double A { get; }
        public bool IsDefault => !_set;
        /// <summary>
        /// Here the default color has all four components 0 and only the flag marks it; in
        /// Xamarin.Forms, Color.Default reports -1 for each component.
        /// </summary>
        public static Color Default => default;

        public static Color FromRgb(int r, int g, int b) => new Color(r / 255.0, g / 255.0, b / 255.0);
        public static Color FromRgba(int r, int g, int b, int a) => new Color(r / 255.0, g / 255.0, b / 255.0, a / 255.0);
        public static Color FromUint(uint argb) => FromRgba((int)(argb >> 16 & 0xff), (int)(argb >> 8 & 0xff), (int)(argb & 0xff), (int)(argb >> 24));

        /// <summary>
        /// Any length other than 3 or 4 goes to uint.Parse, so 5 or 7 digits parse as ARGB and bad
        /// digits throw; Xamarin.Forms returns Color.Default for lengths other than 3, 4, 6 or 8.
        /// </summary>
        public static Color FromHex(string hex)
        {
            hex = hex.Trim().TrimStart('#');
            if (hex.Length == 3 || hex.Length == 4) hex = string.Concat(hex.Select(c => new string(c, 2)));
            uint v = uint.Parse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture);
            return hex.Length == 6 ? FromUint(0xff000000 | v) : FromUint(v);
        }

        /// <summary>
        /// Gives "#AARRGGBB" here; Xamarin.Forms prints the A, R, G, B, Hue, Saturation and
        /// Luminosity values in brackets.
        /// </summary>
        public override string ToString() => IsDefault ? "Default" : $"#{(int)(A * 255):X2}{(int)(R * 255):X2}{(int)(G * 255):X2}{(int)(B * 255):X2}";

        /// <summary>
        /// Names are looked up only among the ten static colors of this struct, so most named
        /// colors fail; a failure throws FormatException, where the Xamarin.Forms converter throws
        /// InvalidOperationException. The "r,g,b" form is accepted as three doubles.
        /// </summary>
        internal static Color Parse(string s)
        {
            s = s.Trim();
            if (s.StartsWith("#")) return FromHex(s);
            var f = typeof(Color).GetField(s, BindingFlags.Public | BindingFlags.Static | BindingFlags.IgnoreCase);
            if (f != null) return (Color)f.GetValue(null);
            if (s.Equals("Default", StringComparison.OrdinalIgnoreCase)) return Default;
            var parts = s.Split(',');
            if (parts.Length >= 3) return new Color(double.Parse(parts[0], CultureInfo.InvariantCulture), double.Parse(parts[1], CultureInfo.InvariantCulture), double.Parse(parts[2], CultureInfo.InvariantCulture));
            throw new FormatException($"Cannot convert \"{s}\" into Color");
        }

        public static readonly Color Transparent = FromRgba(255, 255, 255, 0), Black = FromRgb(0, 0, 0), White = FromRgb(255, 255, 255), Red = FromRgb(255, 0, 0),
            Blue = FromRgb(0, 0, 255), Gray = FromRgb(128, 128, 128), LightGray = FromRgb(211, 211, 211), DarkGray = FromRgb(169, 169, 169),
            DarkSlateGray = FromRgb(47, 79, 79), WhiteSmoke = FromRgb(245, 245, 245);

        public override bool Equals(object obj) => obj is Color c && c._set == _set && c.R == R && c.G == G && c.B == B && c.A == A;
        public override int GetHashCode() => (R, G, B, A, _set).GetHashCode();
        public static bool operator ==(Color a, Color b) => a.Equals(b);
        public static bool operator !=(Color a, Color b) => !a.Equals(b);
    }

    public class ColorTypeConverter : TypeConverter { public override object ConvertFromInvariantString(string value) => Color.Parse(value); }

    [TypeConverter(typeof(ThicknessTypeConverter))]
    public struct Thickness
    {
        public Thickness(double uniformSize) : this(uniformSize, uniformSize, uniformSize, uniformSize) { }
        public Thickness(double horizontalSize, double verticalSize) : this(horizontalSize, verticalSize, horizontalSize, verticalSize) { }
        public Thickness(double left, double top, double right, double bottom) { Left = left; Top = top; Right = right; Bottom = bottom; }
        public double Left { get; set; }
        public double Top { get; set; }
        public double Right { get; set; }
        public double Bottom { get; set; }
        public static implicit operator Thickness(double uniformSize) => new Thickness(uniformSize);
    }

    public class ThicknessTypeConverter : TypeConverter
    {
        public override object ConvertFromInvariantString(string value)
        {
            // Three values fail on the fourth index with IndexOutOfRangeException; the
            // Xamarin.Forms converter throws InvalidOperationException.
            var p = value.Split(',').Select(x => double.Parse(x, CultureInfo.InvariantCulture)).ToArray();
            return p.Length == 1 ? new Thickness(p[0]) : p.Length == 2 ? new Thickness(p[0], p[1]) : new Thickness(p[0], p[1], p[2], p[3]);
        }
    }

    public enum LayoutAlignment { Start, Center, End, Fill }

    [TypeConverter(typeof(LayoutOptionsConverter))]
    public struct LayoutOptions
    {
        public LayoutOptions(LayoutAlignment alignment, bool expands) { Alignment = alignment; Expands = expands; }
        public LayoutAlignment Alignment { get; set; }
        public bool Expands { get; set; }
        public static readonly LayoutOptions Start = new LayoutOptions(LayoutAlignment.Start, false), Center = new LayoutOptions(LayoutAlignment.Center, false),
            End = new LayoutOptions(LayoutAlignment.End, false), Fill = new LayoutOptions(LayoutAlignment.Fill, false),
            StartAndExpand = new LayoutOptions(LayoutAlignment.Start, true), CenterAndExpand = new LayoutOptions(LayoutAlignment.Center, true),
            EndAndExpand = new LayoutOptions(LayoutAlignment.End, true), FillAndExpand = new LayoutOptions(LayoutAlignment.Fill, true);
    }

    public class LayoutOptionsConverter : TypeConverter
    {
        public override object ConvertFromInvariantString(string value)
            => typeof(LayoutOptions).GetField(value.Trim().Replace("LayoutOptions.", ""), BindingFlags.Public | BindingFlags.Static | BindingFlags.IgnoreCase).GetValue(null);
    }

    public enum GridUnitType { Absolute, Star, Auto }

    [TypeConverter(typeof(GridLengthTypeConverter))]
    public struct GridLength
    {
        public GridLength(double value) : this(value, GridUnitType.Absolute) { }
        public GridLength(double value, GridUnitType type) { Value = value; GridUnitType = type; }
        public double Value { get; }
        public GridUnitType GridUnitType { get; }
        public static readonly GridLength Auto = new GridLength(1, GridUnitType.Auto), Star = new GridLength(1, GridUnitType.Star);
        public static implicit operator GridLength(double absoluteValue) => new GridLength(absoluteValue);
    }

    public class GridLengthTypeConverter : TypeConverter
    {
        public override object ConvertFromInvariantString(string value)
        {
            value = value.Trim();
            if (value.Equals("auto", StringComparison.OrdinalIgnoreCase)) return GridLength.Auto;
            if (value.EndsWith("*")) return new GridLength(value.Length == 1 ? 1 : double.Parse(value.TrimEnd('*'), CultureInfo.InvariantCulture), GridUnitType.Star);
            return new GridLength(double.Parse(value, CultureInfo.InvariantCulture));
        }
    }

    public class RowDefinitionCollectionTypeConverter : TypeConverter
    {
        public override object ConvertFromInvariantString(string value)
        {
            var c = new RowDefinitionCollection();
            foreach (var p in value.Split(',')) c.Add(new RowDefinition { Height = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString(p) });
            return c;
        }
    }

    public class ColumnDefinitionCollectionTypeConverter : TypeConverter
    {
        public override object ConvertFromInvariantString(string value)
        {
            var c = new ColumnDefinitionCollection();
            foreach (var p in value.Split(',')) c.Add(new ColumnDefinition { Width = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString(p) });
            return c;
        }
    }

    [TypeConverter(typeof(RectangleTypeConverter))]
    public struct Rectangle
    {
        public Rectangle(double x, double y, double width, double height) { X = x; Y = y; Width = width; Height = height; }
        public double X { get; set; }
        public double Y { get; set; }
        public double Width { get; set; }
        public double Height { get; set; }
    }

    public class RectangleTypeConverter : TypeConverter
    {
        public override object ConvertFromInvariantString(string value)
        {
            var p = value.Split(',').Select(x => x.Trim().Equals("AutoSize", StringComparison.OrdinalIgnoreCase) ? -1 : double.Parse(x, CultureInfo.InvariantCulture)).ToArray();
            return new Rectangle(p[0], p[1], p[2], p[3]);
        }
    }

    public enum NamedSize { Default, Micro, Small, Medium, Large, Body, Title, Subtitle }

    public class FontSizeConverter : TypeConverter
    {
        /// <summary>
        /// Named sizes are always resolved for Label here, whatever element the property belongs
        /// to.
        /// </summary>
        public override object ConvertFromInvariantString(string value)
            => double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out var d) ? d : Device.GetNamedSize((NamedSize)Enum.Parse(typeof(NamedSize), value.Replace("NamedSize.", ""), true), typeof(Label));
    }

    [Flags] public enum FontAttributes { None = 0, Bold = 1, Italic = 2 }
    [Flags] public enum TextDecorations { None = 0, Underline = 1 }
    public enum TextAlignment { Start, Center, End }
    public enum LineBreakMode { NoWrap, WordWrap, TailTruncation }
    public enum TextType { Text, Html }
    public enum Aspect { AspectFit, AspectFill, Fill }
    public enum StackOrientation { Vertical, Horizontal }
    public enum ScrollOrientation { Vertical, Horizontal }
    public enum ScrollBarVisibility { Default, Always, Never }
    public enum ScrollToPosition { MakeVisible, Start, Center, End }
    public enum ClearButtonVisibility { Never, WhileEditing }
    public enum ReturnType { Default, Search }
    public enum SeparatorVisibility { Default, None }
    public enum FlyoutLayoutBehavior { Default, Popover }
    public enum KeyboardFlags { CapitalizeCharacter = 16 }

    [TypeConverter(typeof(KeyboardTypeConverter))]
    public class Keyboard
    {
        internal string Name;
        public static Keyboard Default { get; } = new Keyboard { Name = "Default" };
        public static Keyboard Email { get; } = new Keyboard { Name = "Email" };
        public static Keyboard Numeric { get; } = new Keyboard { Name = "Numeric" };
        public static Keyboard Plain { get; } = new Keyboard { Name = "Plain" };
        public static Keyboard Create(KeyboardFlags flags) => new Keyboard { Name = flags.ToString() };
    }

    public class KeyboardTypeConverter : TypeConverter
    {
        /// <summary>
        /// An unknown name falls back to Keyboard.Default instead of throwing as the Xamarin.Forms
        /// converter does, and names such as Chat, Telephone, Text or Url are not known here.
        /// </summary>
        public override object ConvertFromInvariantString(string value)
            => typeof(Keyboard).GetProperty(value.Trim().Replace("Keyboard.", ""), BindingFlags.Public | BindingFlags.Static | BindingFlags.IgnoreCase)?.GetValue(null) ?? Keyboard.Default;
    }

    // Animations end at once here, so an easing is only a name.
    [TypeConverter(typeof(EasingTypeConverter))]
    public class Easing
    {
        public static readonly Easing Linear = new Easing(), SinIn = new Easing(), SinOut = new Easing(), SinInOut = new Easing();
    }

    public class EasingTypeConverter : TypeConverter
    {
        public override object ConvertFromInvariantString(string value)
            => typeof(Easing).GetField(value.Trim().Replace("Easing.", ""), BindingFlags.Public | BindingFlags.Static | BindingFlags.IgnoreCase).GetValue(null);
    }

    public interface IVisual { }
    public static class VisualMarker
    {
        sealed class V : IVisual { public string N; public override string ToString() => N; }
        public static IVisual MatchParent { get; } = new V { N = "MatchParent" };
        public static IVisual Default { get; } = new V { N = "Default" };
        public static IVisual Material { get; } = new V { N = "Material" };
    }

    public class VisualTypeConverter : TypeConverter
    {
        public override object ConvertFromInvariantString(string value)
            => value.Trim().Equals("Material", StringComparison.OrdinalIgnoreCase) ? VisualMarker.Material : value.Trim().Equals("Default", StringComparison.OrdinalIgnoreCase) ? VisualMarker.Default : VisualMarker.MatchParent;
    }

    [TypeConverter(typeof(BrushTypeConverter))]
    public abstract class Brush : BindableObject { }

    public class SolidColorBrush : Brush
    {
        public SolidColorBrush(Color color) { Color = color; }
        public Color Color { get; set; }
    }

    /// <summary>
    /// Every string becomes a SolidColorBrush; gradient strings, which Xamarin.Forms also parses,
    /// fail in Color.Parse.
    /// </summary>
    public class BrushTypeConverter : TypeConverter { public override object ConvertFromInvariantString(string value) => new SolidColorBrush(Color.Parse(value)); }

    // Image sources: an image keeps its source; the screen shows which one.
    [TypeConverter(typeof(ImageSourceConverter))]
    public abstract class ImageSource : Element
    {
        public static ImageSource FromFile(string file) => new FileImageSource { File = file };
        public static ImageSource FromUri(Uri uri) => new UriImageSource { Uri = uri };
        public static implicit operator ImageSource(string source) => string.IsNullOrEmpty(source) ? null : (ImageSource)new ImageSourceConverter().ConvertFromInvariantString(source);
        public static implicit operator ImageSource(Uri uri) => uri == null ? null : FromUri(uri);
        internal abstract string Describe();
        public override string ToString() => Describe();
    }

    public class ImageSourceConverter : TypeConverter
    {
        public override object ConvertFromInvariantString(string value)
            => Uri.TryCreate(value, UriKind.Absolute, out var u) && (u.Scheme == "http" || u.Scheme == "https") ? new UriImageSource { Uri = u } : (object)new FileImageSource { File = value };
    }

    [TypeConverter(typeof(FileImageSourceConverter))]
    public sealed class FileImageSource : ImageSource
    {
        public static readonly BindableProperty FileProperty = BP<string>(nameof(File));
        public string File { get => (string)GetValue(FileProperty); set => SetValue(FileProperty, value); }
        public static implicit operator FileImageSource(string file) => new FileImageSource { File = file };
        internal override string Describe() => File;
        public override string ToString() => "File: " + File;
    }

    public class FileImageSourceConverter : TypeConverter { public override object ConvertFromInvariantString(string value) => new FileImageSource { File = value }; }

    public sealed class UriImageSource : ImageSource
    {
        public static readonly BindableProperty UriProperty = BP<Uri>(nameof(Uri));
        public Uri Uri { get => (Uri)GetValue(UriProperty); set => SetValue(UriProperty, value); }
        internal override string Describe() => Uri?.ToString();
    }

    public class FontImageSource : ImageSource
    {
        public static readonly BindableProperty GlyphProperty = BP<string>(nameof(Glyph));
        public static readonly BindableProperty ColorProperty = BP<Color>(nameof(Color));
        public static readonly BindableProperty FontFamilyProperty = BP<string>(nameof(FontFamily));
        public static readonly BindableProperty SizeProperty = BP<double>(nameof(Size), 30.0);
        public string Glyph { get => (string)GetValue(GlyphProperty); set => SetValue(GlyphProperty, value); }
        public Color Color { get => (Color)GetValue(ColorProperty); set => SetValue(ColorProperty, value); }
        public string FontFamily { get => (string)GetValue(FontFamilyProperty); set => SetValue(FontFamilyProperty, value); }
        [TypeConverter(typeof(FontSizeConverter))]
        public double Size { get => (double)GetValue(SizeProperty); set => SetValue(SizeProperty, value); }
        internal override string Describe() => "glyph:" + string.Concat((Glyph ?? "").Select(c => c < 128 ? c.ToString() : $"U+{(int)c:X4}"));
    }
}
