/*
 * Shows the caller's review list in a collection view and records a page-load analytics event
 * whenever the page appears, tagged with the logged-in user.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Renvedor.MobileApplicationV3.Models;
using Xamarin.Essentials;
using Renvedor.MobileApplicationV3.Helpers;
using System.Threading.Tasks;

namespace Renvedor.MobileApplicationV3.Views.Campground.Reviews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RvReviewsPage : ContentPage
    {
        private IEventTracker _eventTracker;
        public RvReviewsPage(List<Review> reviews)
        {
            InitializeComponent();

            _eventTracker = DependencyService.Get<IEventTracker>();
            // Assigning through the main-thread dispatcher binds the list on the UI thread.
            MainThread.BeginInvokeOnMainThread(() => collectionReview.ItemsSource = reviews);
        }

        protected override async void OnAppearing()
        {
            // Uses the runtime type name, giving "campground_RvReviewsPage" here.
            var page = $"campground_{GetType().Name}";
            // After ConfigureAwait(false) the analytics call may run off the UI thread; a null
            // user ID is sent as an empty string.
            var userID = await RenvedorApp.Current.Preferences.LoggedInUserID().ConfigureAwait(false);
            AnalyticsHelper.AddPageLoadEvent(page, null, userID ?? "");
        }

    }
}
