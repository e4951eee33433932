/*
 * Shows a rating as a row of star glyphs in one label. Setting Rating redraws the row, and
 * StarColor recolors the label; StarSize passes straight to the label's font size. The label
 * starts in the same color as StarColor's default, so the two agree before any change.
 */
using System;
using Xamarin.Forms;

namespace Renvedor.MobileApplicationV3.Views.Default
{
    public class ReviewStars : ContentView
    {
        public static readonly BindableProperty RatingProperty = BindableProperty.Create(nameof(Rating), typeof(decimal), typeof(ReviewStars), 0m,
            propertyChanged: (bindable, oldValue, newValue) => ((ReviewStars)bindable).DrawStars());

        public static readonly BindableProperty StarColorProperty = BindableProperty.Create(nameof(StarColor), typeof(Color), typeof(ReviewStars), Color.FromHex("#FFC107"),
            propertyChanged: (bindable, oldValue, newValue) => ((ReviewStars)bindable)._starsLabel.TextColor = (Color)newValue);

        private readonly Label _starsLabel = new Label { FontFamily = "FontAwesomeSolid", TextColor = Color.FromHex("#FFC107") };

        public ReviewStars()
        {
            Content = _starsLabel;
        }

        public decimal Rating
        {
            get => (decimal)GetValue(RatingProperty);
            set => SetValue(RatingProperty, value);
        }

        public Color StarColor
        {
            get => (Color)GetValue(StarColorProperty);
            set => SetValue(StarColorProperty, value);
        }

        public double StarSize
        {
            get => _starsLabel.FontSize;
            set => _starsLabel.FontSize = value;
        }

        public Color StarOutlineColor { get; set; }

        private void DrawStars()
        {
            // The rating is rounded away from zero and kept between 0 and 5: 3.5 gives 4 stars,
            // 2.49 gives 2, 7 gives 5 and -1 gives none.
            var fullStars = (int)Math.Round(Rating, MidpointRounding.AwayFromZero);
            // Redraws only when Rating changes, so the label stays empty until a rating other than
            // the default 0 is set.
            _starsLabel.Text = new string('\uf005', Math.Max(0, Math.Min(5, fullStars)));
        }
    }
}
