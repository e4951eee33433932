/*
 * Builds the home page's campground card template and the forecast bindings. The template's
 * factory runs each time the list needs a new card. It makes a card bound to its item, hooks the
 * favorite and navigate events to page handlers, and sets a fixed width. ForecastBindings gives a
 * fresh binding for each forecast field.
 */
namespace Renvedor.MobileApplicationV3.Views.Default
{
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;
    using Xamarin.Essentials;
    using Rg.Plugins.Popup.Contracts;
    using Rg.Plugins.Popup.Extensions;
    using FFImageLoading.Transformations;
    using FFImageLoading.Forms;
    using FFImageLoading;
    using Plugin.StoreReview;
    using Matcha.BackgroundService;
    using SkiaSharp;
    using Xamarin.CommunityToolkit.UI.Views;
    using Fontawesome;

    using Renvedor.MobileApplicationV3.Services;
    using Renvedor.MobileApplicationV3.ViewModels;
    using Renvedor.MobileApplicationV3.Models.Objects.Weather;
    using Renvedor.MobileApplicationV3.Views.Shared;
    using Newtonsoft.Json;

    using Campground = Models.Campground;
    using User = Models.User;
    using Renvedor.MobileApplicationV3.Models;

    public partial class HomePage : ContentPage
    {
        private DataTemplate CreateCampgroundCardTemplate()
        {
            return new DataTemplate(() =>
            {
                var card = new HomeCampgroundCard();
                // The "." path binds the card's context to the list item itself, so the card reads
                // its campground data directly.
                card.SetBinding(BindableObject.BindingContextProperty, ".");
                // Each new card subscribes here, so every card sends its clicks to the same page
                // handlers.
                card.FavoriteClickedAsync += CampgroundCard_FavoriteClicked;
                card.NavigateClicked += CampgroundCard_NavigateClicked;
                card.WidthRequest = 320d;
                return card;
            });
        }

        /// <summary>
        /// These are methods rather than shared fields, so each call returns a new binding
        /// instance.
        /// </summary>
        private static class ForecastBindings
        {
            public static BindingBase Date() => new Binding(nameof(Forecast.Date));

            /// <summary>
            /// The nested path "WeatherFAIcon.Icon" reads Icon from the forecast's WeatherFAIcon
            /// object.
            /// </summary>
            public static BindingBase Icon() => new Binding(nameof(Forecast.WeatherFAIcon) + "." + nameof(DuoToneIcon.Icon));

            public static BindingBase IconPrimaryColor() => new Binding(nameof(Forecast.WeatherFAIcon) + "." + nameof(DuoToneIcon.PrimaryColor));

            public static BindingBase IconSecondaryColor() => new Binding(nameof(Forecast.WeatherFAIcon) + "." + nameof(DuoToneIcon.SecondaryColor));

            public static BindingBase PrecipIconGlyph() => new Binding(nameof(Forecast.DisplayPrecipIconGlyph));

            public static BindingBase Precip() => new Binding(nameof(Forecast.DisplayPrecip));
        }
    }
}
