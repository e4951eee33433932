/*
 * Builds the page's whole view tree in code: three sections, each a logo, a description, an
 * "includes" header and an indented bullet list, stacked in one vertical layout inside a padded
 * scroll view. The middle section sits in its own white layout with separators above and below it.
 * Static helpers create each element, and colors come from application-level resources, so those
 * keys must exist before the page is built.
 */
using FFImageLoading.Forms;
using Renvedor.MobileApplicationV3.Resx;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Renvedor.MobileApplicationV3.Views.Default
{
    public partial class BrandSegmentInfoPage : ContentPage
    {
        private void InitializeComponent()
        {
            BackgroundColor = Color.White;

            var content = new StackLayout();

            content.Children.Add(CreateLogo("renvedor_logo_tagline_resort"));
            content.Children.Add(CreateDescription(AppResources.Campground_Resort_Description));
            content.Children.Add(CreateIncludesHeader(AppResources.Brand_Segment_Resort_Includes));

            var resortBullets = new StackLayout { Margin = new Thickness(32, 0, 0, 0) };
            resortBullets.Children.Add(CreateBullet(AppResources.Brand_Segment_Resort_Bullet_1, "Red"));
            resortBullets.Children.Add(CreateBullet(AppResources.Brand_Segment_Resort_Bullet_2, "Red"));
            resortBullets.Children.Add(CreateBullet(AppResources.Brand_Segment_Resort_Bullet_3, "Red"));
            resortBullets.Children.Add(CreateBullet(AppResources.Brand_Segment_Resort_Bullet_4, "Red", alignTop: true));
            resortBullets.Children.Add(CreateBullet(AppResources.Brand_Segment_Resort_Bullet_5, "Red", isLast: true, alignTop: true));
            content.Children.Add(resortBullets);

            var holidaySection = new StackLayout { BackgroundColor = Color.White };
            holidaySection.Children.Add(CreateSeparator());
            holidaySection.Children.Add(CreateLogo("renvedor_logo_tagline_holiday"));
            holidaySection.Children.Add(CreateDescription(AppResources.Campground_Holiday_Description));
            holidaySection.Children.Add(CreateIncludesHeader(AppResources.Brand_Segment_Holiday_Includes));

            var holidayBullets = new StackLayout { Margin = new Thickness(32, 0, 0, 0) };
            holidayBullets.Children.Add(CreateBullet(AppResources.Brand_Segment_Holiday_Bullet_1, "Yellow"));
            holidayBullets.Children.Add(CreateBullet(AppResources.Brand_Segment_Holiday_Bullet_2, "Yellow"));
            holidayBullets.Children.Add(CreateBullet(AppResources.Brand_Segment_Holiday_Bullet_3, "Yellow"));
            holidayBullets.Children.Add(CreateBullet(AppResources.Brand_Segment_Holiday_Bullet_4, "Yellow", isLast: true, alignTop: true));
            holidaySection.Children.Add(holidayBullets);

            holidaySection.Children.Add(CreateSeparator());
            content.Children.Add(holidaySection);

            content.Children.Add(CreateLogo("renvedor_logo_tagline_journey"));
            content.Children.Add(CreateDescription(AppResources.Campground_Journey_Description));
            content.Children.Add(CreateIncludesHeader(AppResources.Brand_Segment_Journey_Includes));

            var journeyBullets = new StackLayout { Margin = new Thickness(32, 0, 0, 0) };
            journeyBullets.Children.Add(CreateBullet(AppResources.Brand_Segment_Journey_Bullet_1, "Red"));
            journeyBullets.Children.Add(CreateBullet(AppResources.Brand_Segment_Journey_Bullet_2, "Red"));
            journeyBullets.Children.Add(CreateBullet(AppResources.Brand_Segment_Journey_Bullet_3, "Red"));
            content.Children.Add(journeyBullets);

            var scrollView = new ScrollView
            {
                Padding = new Thickness(0, 0, 0, 48),
                BackgroundColor = GetColor("Yellow"),
                Content = content
            };

            Content = scrollView;
        }

        private static Color GetColor(string key)
        {
            // Throws if the key is missing from the application resources or its value is not a
            // Color.
            return (Color)Application.Current.Resources[key];
        }

        private static CachedImage CreateLogo(string source)
        {
            // AspectFit scales the logo to fit the 200-unit height and full width without
            // cropping.
            return new CachedImage
            {
                Margin = new Thickness(0, 32, 0, 0),
                Aspect = Aspect.AspectFit,
                DownsampleToViewSize = true,
                HorizontalOptions = LayoutOptions.Fill,
                Source = ImageSource.FromFile(source),
                HeightRequest = 200
            };
        }

        private static BoxView CreateSeparator()
        {
            return new BoxView
            {
                BackgroundColor = Color.DarkGray,
                HeightRequest = 2
            };
        }

        private static Label CreateDescription(string text)
        {
            return new Label
            {
                Margin = new Thickness(16, 8, 16, 8),
                FontSize = Device.GetNamedSize(NamedSize.Body, typeof(Label)),
                HorizontalOptions = LayoutOptions.StartAndExpand,
                Text = text
            };
        }

        private static Label CreateIncludesHeader(string text)
        {
            return new Label
            {
                Padding = new Thickness(16, 0, 16, 0),
                FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label)),
                HorizontalOptions = LayoutOptions.Start,
                Text = text,
                TextColor = Color.Black
            };
        }

        /// <summary>
        /// When isLast is set, the bottom padding grows from 4 to 20 to space the list from what
        /// follows. When alignTop is set, the label is pinned to the top of its slot.
        /// </summary>
        private static Label CreateBullet(string text, string bulletColorKey, bool isLast = false, bool alignTop = false)
        {
            var label = new Label
            {
                Padding = isLast ? new Thickness(4, 4, 4, 20) : new Thickness(4),
                FontSize = Device.GetNamedSize(NamedSize.Body, typeof(Label))
            };

            if (alignTop)
            {
                label.VerticalOptions = LayoutOptions.Start;
            }

            var formattedText = new FormattedString();
            // A 10-point glyph from the FontAwesomeSolid font serves as the bullet, tinted by the
            // given resource key.
            formattedText.Spans.Add(new Span
            {
                FontFamily = "FontAwesomeSolid",
                FontSize = 10,
                Text = "\uF111",
                TextColor = GetColor(bulletColorKey)
            });
            formattedText.Spans.Add(new Span { Text = "  " });
            formattedText.Spans.Add(new Span { Text = text });

            label.FormattedText = formattedText;
            return label;
        }
    }
}
