/*
 * Shows a campground's general information as a list. Each time the page appears it starts a
 * background load, which fetches the campground and its general-information items, turns them into
 * item view models and sets them as the list's source on the main thread. It also logs a page-load
 * analytics event for the signed-in user. The campground kept by that load is later read by the
 * share button to build a link, and leaving the page raises OnClosed.
 */
using Renvedor.MobileApplicationV3.Converters;
using Renvedor.MobileApplicationV3.Helpers;
using Renvedor.MobileApplicationV3.Models;
using Renvedor.MobileApplicationV3.ViewModels;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Renvedor.MobileApplicationV3.Views.Campground
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GeneralInformationPage : ContentPage
    {
        /// <summary>
        /// Raised from OnDisappearing, so it fires whenever the page goes off screen, not only when
        /// it is popped.
        /// </summary>
        public event EventHandler<object> OnClosed;
        private int _campgroundId { get; set; }
        private Models.Campground campground { get; set; }
        private IEventTracker _eventTracker;
        public GeneralInformationPage(int campgroundId)
        {
            InitializeComponent();
            _campgroundId = campgroundId;
            // Holds an empty instance until the background load replaces it. That load may also
            // set it to null if the fetch returns null.
            campground = new Models.Campground();
            _eventTracker = DependencyService.Get<IEventTracker>();
        }

        protected override void OnDisappearing()
        {
            this.OnClosed?.Invoke(this, EventArgs.Empty);
        }
        protected override async void OnAppearing()
        {
            base.OnAppearing();
            IErrorHandler errorHandler = null;
            // The load is not awaited, so the analytics lookup below runs while the data is still
            // loading.
            this.DefaultDataBindAsync(_campgroundId).FireAndForgetSafeAsync(errorHandler);
            var pageName = "campground_" + this.GetType().Name;
            // ConfigureAwait(false) means the analytics call below may run off the UI thread.
            var loggedInUserID = await RenvedorApp.Current.Preferences.LoggedInUserID()
                                                                 .ConfigureAwait(false);
            AnalyticsHelper.AddPageLoadEvent(
                pageName,
                null,
                loggedInUserID ?? "");
        }
        private async Task DefaultDataBindAsync(int campgroundId)
        {
            List<GeneralInformationItemViewModel> generalInfoViewModels;
            // Photo height is computed once from the stack's width when the load starts, and the
            // same value is used for both the container and the photo height.
            var containerHeight = CampgroundHelper.GetPhotoContainerHeight(this.PageStack.Width);
            var displayPhotoHeight = CampgroundHelper.GetDisplayPhotoHeight(containerHeight);
            try
            {

                CampgroundsBLL campgroundsBll = new CampgroundsBLL(RenvedorApp.Current.GetContentProfile());
                this.campground = await campgroundsBll.GetCampgroundAsync(campgroundId, true);
                var generalInformationItems = campgroundsBll
                    .GetCampgroundGeneralInformationItems(campgroundId);

                generalInfoViewModels = new List<GeneralInformationItemViewModel>();
                // The list source is set only when the campground exists and there is at least one
                // item. Otherwise the list keeps whatever source it already had.
                if (campground != null && generalInformationItems?.Count > 0)
                {
                    foreach (var item in generalInformationItems)
                    {
                        generalInfoViewModels.Add(new GeneralInformationItemViewModel
                        {
                            Title = item.Title,
                            Description = Helpers.Utilities.WrapHtmlFragment(item.Description, false),
                            BrowserLaunchOptions = new BrowserLaunchOptions()
                            { LaunchMode = BrowserLaunchMode.SystemPreferred }
                        });
                    }
                    // The host entry is added last, and only in the branch where general items
                    // exist.
                    if (campground.CampgroundHost != null
                        && !string.IsNullOrEmpty(campground.CampgroundHost.Description))
                    {
                            generalInfoViewModels.Add(new GeneralInformationItemViewModel()
                            {
                                Title = "Meet Your Hosts",
                                Description = Helpers.Utilities.WrapHtmlFragment(campground.CampgroundHost.Description, false),
                                Photo = campground.CampgroundHost.Photo,
                                PhotoContainerHeight = displayPhotoHeight,
                                PhotoHeight = displayPhotoHeight,
                                PhotoAspect = "AspectFill",
                                BrowserLaunchOptions = new BrowserLaunchOptions()
                                { LaunchMode = BrowserLaunchMode.SystemPreferred }
                            });
                        }
                    // After the awaited fetch the code may be off the UI thread, so the assignment
                    // is sent to the main thread.
                    Xamarin.Essentials.MainThread.BeginInvokeOnMainThread(() =>
                    {
                        this.GeneralInformationItems.ItemsSource = generalInfoViewModels;
                    });
                }
            }
            catch (Exception)
            {
            }

        }
        private void Share_Clicked(object sender, EventArgs e)
        {
            // Copies the current reference so a reload that reassigns the field does not change
            // the link being shared.
            var currentCampground = campground;
            if (currentCampground == null)
                return;
            MainThread.BeginInvokeOnMainThread(async () =>
            {
                // With the alias "pine-lake", the shared link is
                // {BaseImageUrl}/campgrounds/pine-lake/general-information/.
                await Xamarin.Essentials.Share.RequestAsync(new ShareTextRequest()
                {
                    Uri = $"{AppSettings.BaseImageUrl}/campgrounds/{currentCampground.Alias}/general-information/"
                });

            });
        }
    }
}
