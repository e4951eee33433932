/*
 * Shows a given list of reviews in a collection view and, each time the page appears, logs a
 * page-load analytics event tagged with the logged-in user's ID.
 */
using Renvedor.MobileApplicationV3.Helpers;
using Renvedor.MobileApplicationV3.Models;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;
using Xamarin.CommunityToolkit.Extensions;
using System.Threading.Tasks;

namespace Renvedor.MobileApplicationV3.Views.Campground.Reviews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AllReviewsPage : ContentPage
    {
        IEventTracker _eventTracker;

        public AllReviewsPage(List<Review> reviews)
        {
            InitializeComponent();

            _eventTracker = DependencyService.Get<IEventTracker>();

            MainThread.BeginInvokeOnMainThread(() => { collectionReview.ItemsSource = reviews; });
        }

        protected override async void OnAppearing()
        {
            // The name is built from the runtime type, giving "campground_AllReviewsPage".
            string pageName = "campground_" + GetType().Name;
            // ConfigureAwait(false) lets the rest of the method run off the UI thread.
            string userID = await RenvedorApp.Current.Preferences.LoggedInUserID().ConfigureAwait(false);
            // A missing user ID is sent as an empty string.
            AnalyticsHelper.AddPageLoadEvent(pageName, null, userID ?? "");
        }
    }
}
