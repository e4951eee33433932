/*
 * Draws a two-layer Font Awesome icon as two overlapping labels in a grid. Every bindable property
 * is made through CreateProperty, so any change redraws both layers. Each redraw parses Icon as
 * hexadecimal and writes the glyph, colour, size and alignment to both labels. Encoding is not
 * read by the drawing code.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace Fontawesome
{
    // A Font Awesome duotone icon given by its code (EncodingStyle.Unicode, e.g. "f185"): the secondary layer (the code
    // plus 0x100000 in the duotone font) under the primary layer, each in its own colour.
    public class DuoToneIcon : ContentView
    {
        public enum EncodingStyle
        {
            Unicode
        }

        /// <summary>
        /// All six properties share one change callback.
        /// </summary>
        public static readonly BindableProperty IconProperty = CreateProperty(nameof(Icon), typeof(string), null);
        public static readonly BindableProperty IconSizeProperty = CreateProperty(nameof(IconSize), typeof(double), 14d);
        public static readonly BindableProperty PrimaryColorProperty = CreateProperty(nameof(PrimaryColor), typeof(Color), Color.Default);
        public static readonly BindableProperty SecondaryColorProperty = CreateProperty(nameof(SecondaryColor), typeof(Color), Color.Default);
        public static readonly BindableProperty HorizontalIconAlignmentProperty = CreateProperty(nameof(HorizontalIconAlignment), typeof(TextAlignment), TextAlignment.Start);
        public static readonly BindableProperty VerticalIconAlignmentProperty = CreateProperty(nameof(VerticalIconAlignment), typeof(TextAlignment), TextAlignment.Start);

        private readonly Label _primaryLayer = new Label { FontFamily = "FontAwesomeDuotone" };
        /// <summary>
        /// The secondary layer is always drawn at 0.4 opacity, on top of whatever colour
        /// SecondaryColor gives.
        /// </summary>
        private readonly Label _secondaryLayer = new Label { FontFamily = "FontAwesomeDuotone", Opacity = 0.4 };

        public DuoToneIcon()
        {
            // Grid stacks children in the order they are added, which puts the primary label in
            // front.
            Content = new Grid { Children = { _secondaryLayer, _primaryLayer } };
        }

        public EncodingStyle Encoding { get; set; }

        public string Icon
        {
            get => (string)GetValue(IconProperty);
            set => SetValue(IconProperty, value);
        }

        public double IconSize
        {
            get => (double)GetValue(IconSizeProperty);
            set => SetValue(IconSizeProperty, value);
        }

        public Color PrimaryColor
        {
            get => (Color)GetValue(PrimaryColorProperty);
            set => SetValue(PrimaryColorProperty, value);
        }

        public Color SecondaryColor
        {
            get => (Color)GetValue(SecondaryColorProperty);
            set => SetValue(SecondaryColorProperty, value);
        }

        public TextAlignment HorizontalIconAlignment
        {
            get => (TextAlignment)GetValue(HorizontalIconAlignmentProperty);
            set => SetValue(HorizontalIconAlignmentProperty, value);
        }

        public TextAlignment VerticalIconAlignment
        {
            get => (TextAlignment)GetValue(VerticalIconAlignmentProperty);
            set => SetValue(VerticalIconAlignmentProperty, value);
        }

        /// <summary>
        /// The callback fires only when a value really changes, so a property left at its default
        /// never triggers a draw.
        /// </summary>
        private static BindableProperty CreateProperty(string name, Type type, object defaultValue)
        {
            return BindableProperty.Create(name, type, typeof(DuoToneIcon), defaultValue, propertyChanged: (bindable, oldValue, newValue) => ((DuoToneIcon)bindable).DrawLayers());
        }

        private void DrawLayers()
        {
            // "f005" parses to 0xF005, giving a primary glyph of 0xF005 and a secondary one of
            // 0x10F005; text that is not hexadecimal (a "0x" prefix included) or null leaves both
            // labels empty. Codes above ffff push the secondary value past 0x10FFFF, and
            // ConvertFromUtf32 then throws.
            bool hasCode = int.TryParse(Icon, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out int code);
            DrawLayer(_primaryLayer, hasCode ? char.ConvertFromUtf32(code) : null, PrimaryColor);
            DrawLayer(_secondaryLayer, hasCode ? char.ConvertFromUtf32(0x100000 + code) : null, SecondaryColor);
        }

        /// <summary>
        /// Every field is written on each call, so a change to any one property refreshes all of
        /// them on both layers.
        /// </summary>
        private void DrawLayer(Label layer, string glyph, Color color)
        {
            layer.Text = glyph;
            layer.TextColor = color;
            layer.FontSize = IconSize;
            layer.HorizontalTextAlignment = HorizontalIconAlignment;
            layer.VerticalTextAlignment = VerticalIconAlignment;
        }
    }
}
