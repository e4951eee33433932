/*
 * Shows a campground's hot deals in a collection view, with an optional intro summary above it.
 * The summary is fetched synchronously in the constructor, while the view updates are queued onto
 * the main thread. Each appearance logs a page-load analytics event, and OnClosed is raised when
 * the page disappears.
 */
namespace Renvedor.MobileApplicationV3.Views.Campground {
    using System;
    using System.Collections.Generic;
    using Renvedor.MobileApplicationV3.Helpers;
    using Renvedor.MobileApplicationV3.Models;
    using Renvedor.MobileApplicationV3.ViewModels;
    using Xamarin.Essentials;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;
    
    
    [global::Xamarin.Forms.Xaml.XamlCompilationAttribute(global::Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    public partial class DealsPage : global::Xamarin.Forms.ContentPage {
        
        private ContentProfile _contentProfile;
        
        private int _campgroundId;
        
        private List<HotDealViewModel> _hotDealViewModels;
        
        private Models.Campground _campground;
        
        private IEventTracker _eventTracker;
        
        /// <summary>
        /// Raised from OnDisappearing, so it fires whenever the page leaves view, not only when it
        /// is popped; the argument is EventArgs.Empty.
        /// </summary>
        public event EventHandler<object> OnClosed;
        
        protected override void OnDisappearing() {
            OnClosed?.Invoke(this, EventArgs.Empty);
        }
        
        public DealsPage(int campgroundId, List<HotDealViewModel> hotDealViewModels) {
            InitializeComponent();
            _hotDealViewModels = hotDealViewModels;
            _eventTracker = DependencyService.Get<IEventTracker>();
            _contentProfile = RenvedorApp.Current.GetContentProfile();
            CampgroundsBLL campgroundsBll = new CampgroundsBLL(_contentProfile);
            // With no hot-deals summary this yields null, which the check below treats like an
            // empty string and hides the label.
            string campgroundIntroSummary = campgroundsBll.GetCampgroundIntroSummary(campgroundId, IntroSummary.SummaryTypes.HotDeals)?.Summary;
            MainThread.BeginInvokeOnMainThread(() => {
                HotDealsCollectionView.ItemsSource = _hotDealViewModels;
                if (string.IsNullOrEmpty(campgroundIntroSummary)) {
                    HotDealsIntroSummary.IsVisible = false;
                    return;
                }
                HotDealsIntroSummary.Text = campgroundIntroSummary;
            });
        }
        
        protected override async void OnAppearing() {
            // For this page the name is "campground_DealsPage"; a missing user ID is logged as an
            // empty string.
            string pageName = "campground_" + GetType().Name;
            string userId = await RenvedorApp.Current.Preferences.LoggedInUserID().ConfigureAwait(false);
            AnalyticsHelper.AddPageLoadEvent(pageName, null, userId ?? "");
        }
    }
}
