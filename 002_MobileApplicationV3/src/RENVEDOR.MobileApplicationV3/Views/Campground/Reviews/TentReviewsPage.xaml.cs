/*
 * Shows the caller's tent reviews in the collection view, setting them on the main thread, and
 * logs a page-load analytics event with the logged-in user's id whenever the page appears.
 */
using System.Collections.Generic;
using System;
using Xamarin.Forms;
using Renvedor.MobileApplicationV3.Resx;
using Renvedor.MobileApplicationV3.Models;
using Renvedor.MobileApplicationV3.Helpers;

using Xamarin.Forms.Xaml;
using Xamarin.Essentials;

namespace Renvedor.MobileApplicationV3.Views.Campground.Reviews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TentReviewsPage : ContentPage
    {
        private IEventTracker _eventTracker;
        public TentReviewsPage(List<Review> reviews)
        {
            InitializeComponent();

            _eventTracker = DependencyService.Get<IEventTracker>();

            MainThread.BeginInvokeOnMainThread(() =>
            {
                collectionReview.ItemsSource = reviews;
            });
        }

        protected async override void OnAppearing()
        {
            // Yields "campground_TentReviewsPage" for this class.
            string screenName = "campground_" + GetType().Name;
            // ConfigureAwait(false) lets the analytics call below run off the UI thread; a missing
            // user id becomes an empty string.
            string userId = await RenvedorApp.Current.Preferences.LoggedInUserID().ConfigureAwait(false) ?? "";

            AnalyticsHelper.AddPageLoadEvent(screenName, null, userId);
        }
    }
}
