/*
 * Shows a supplied list of reviews in a collection view and, each time the page appears, logs a
 * page-load analytics event with the page name and the logged-in user's ID.
 */
using Renvedor.MobileApplicationV3.Helpers;
using Renvedor.MobileApplicationV3.Models;
using System.Collections.Generic;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Renvedor.MobileApplicationV3.Views.Campground.Reviews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LodgingReviewsPage : ContentPage
    {
        private IEventTracker _eventTracker;

        public LodgingReviewsPage(List<Review> reviews)
        {
            InitializeComponent();
            _eventTracker = DependencyService.Get<IEventTracker>();

            // Sets the UI property on the main thread, whichever thread builds the page.
            MainThread.BeginInvokeOnMainThread(() =>
            {
                collectionReview.ItemsSource = reviews;
            });
        }

        protected override async void OnAppearing()
        {
            // For this class this gives "campground_LodgingReviewsPage".
            string pageName = "campground_" + GetType().Name;
            string userId = await RenvedorApp.Current.Preferences.LoggedInUserID().ConfigureAwait(false);
            // A missing user ID is sent as an empty string.
            AnalyticsHelper.AddPageLoadEvent(pageName, null, userId ?? "");
        }
    }
}
