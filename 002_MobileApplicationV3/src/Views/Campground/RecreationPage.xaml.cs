/*
 * Shows a campground's recreation activities in two tabs, one for on-site activities and one for
 * the local area, each with its own intro summary. On its first appearance the page loads the
 * campground, its activities and its summaries in the background. It wraps each activity as a view
 * model and opens the campground tab if that category has items, otherwise the local tab. The two
 * tab handlers filter the same shared list and swap the summary. The category flags decide which
 * tabs show and whether switching is allowed, and tapping an item pushes a detail page.
 */
namespace Renvedor.MobileApplicationV3.Views.Campground
{
    #region Using Directives

    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using Renvedor.MobileApplicationV3.Helpers;
    using Renvedor.MobileApplicationV3.Models;
    using Renvedor.MobileApplicationV3.Models.Factories;
    using Renvedor.MobileApplicationV3.ViewModels;
    using Xamarin.Essentials;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    #endregion


    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RecreationPage : ContentPage
    {
        /// <summary>
        /// Event raised whenever the page disappears
        /// </summary>
        public event EventHandler<object> OnClosed;

        /// <summary>
        /// Stops the data from reloading each time the page reappears. The catch block sets it back
        /// to false, so the next appearance tries again after a failed load.
        /// </summary>
        private bool isDataBound = false;
        private IEventTracker _eventTracker;

        int _campgroundId { get; set; }

        /// <summary>
        /// Holds the activities of both categories; switching tabs filters this list rather than
        /// reloading it.
        /// </summary>
        List<ActivityViewModel> AllRecreationItems { get; set; }

        ActivityPageViewModel PageViewModel { get; set; }

        /// <summary>
        /// Each flag becomes true once an activity of its category is seen; only when both are true
        /// are the tab labels shown and switching enabled.
        /// </summary>
        bool HasCampgroundItems { get; set; }
        bool HasLocalItems { get; set; }

        /// <summary>
        /// Intro text for each tab; it stays null when no summary of that type exists, which hides
        /// the summary.
        /// </summary>
        string CampgroundSummary { get; set; }
        string LocalSummary { get; set; }

        /// <summary>
        /// Creates the page.
        /// </summary>
        /// <param name="campgroundId">Identifies the Campground profile to retrieve activities for.</param>
        public RecreationPage(int campgroundId)
        {
            InitializeComponent();
            _campgroundId = campgroundId;

            AllRecreationItems = new List<ActivityViewModel>();
            PageViewModel = new ActivityPageViewModel();

            _eventTracker = DependencyService.Get<IEventTracker>();
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            if (!isDataBound)
            {
                isDataBound = true;

                // The load is not awaited, so the analytics call below does not wait for the data.
                DefaultDataBindAsync(_campgroundId).FireAndForgetSafeAsync();
            }

            string itemName = "campground_" + this.GetType().Name;
            // Because of ConfigureAwait(false), the rest of this method may run off the UI thread.
            string loginId = await RenvedorApp.Current.Preferences.LoggedInUserID().ConfigureAwait(false);

            // A missing login id is sent as an empty string.
            AnalyticsHelper.AddPageLoadEvent(itemName, null, loginId ?? "");
        }

        private async Task DefaultDataBindAsync(int campgroundId)
        {
            //Determine Photo Height for Activites
            var photoContainerHeight = CampgroundHelper.GetPhotoContainerHeight(this.PageStack.Width);
            // Photo sizes come from the stack's current width, read before any await.
            var displayPhotoHeight = CampgroundHelper.GetDisplayPhotoHeight(photoContainerHeight);
            //.. End Photo Height

            try
            {
                //Get the Recreation Items
                var campgroundsBll = new CampgroundsBLL(RenvedorApp.Current.GetContentProfile());
                var campground = await campgroundsBll.GetCampgroundAsync(campgroundId);
                var recreationItems = campgroundsBll.GetCampgroundActivities(campgroundId);

                // Get Campground Intro Summary
                List<IntroSummary> introTextList = campgroundsBll.GetCampgroundIntroSummary(_campgroundId);
                if (introTextList != null)
                {
                    MainThread.BeginInvokeOnMainThread(() => {
                        // Find returns null when no summary of that type exists, and the ?.
                        // operator then leaves the summary null.
                        CampgroundSummary = introTextList.Find(x => x.SummaryType == IntroSummary.SummaryTypes.Recreation)?.Summary;
                        LocalSummary = introTextList.Find(x => x.SummaryType == IntroSummary.SummaryTypes.LocalAreaRecreation)?.Summary;
                    });
                }
                // End Campground Intro Summary

                if (recreationItems?.Count > 0)
                {
                    foreach (var item in recreationItems)
                    {
                        AllRecreationItems.Add(ActivityViewModelFactory.Construct(item, campground.Alias, false, photoContainerHeight, displayPhotoHeight));

                        // Once a flag is true, later items of that category skip setting it again;
                        // each item sets at most one flag.
                        if (!HasCampgroundItems && item.Category == Activity.CategoryTypes.Campground) 
                        {
                            MainThread.BeginInvokeOnMainThread(() => {
                                HasCampgroundItems = true;
                            });
                        }
                        else if (!HasLocalItems && item.Category == Activity.CategoryTypes.Local)
                        {
                            MainThread.BeginInvokeOnMainThread(() => {
                                HasLocalItems = true;
                            });
                        }
                    }

                    // Prefer campground over local
                    if (HasCampgroundItems)
                    {
                        // The campground tab is preferred when both categories exist, for example
                        // five campground items and three local ones.
                        MainThread.BeginInvokeOnMainThread(() => {
                            // Where is deferred, so the filter runs when the collection view
                            // enumerates it.
                            RecreationItemsCollectionView.ItemsSource = AllRecreationItems.Where(r => r.Category == Activity.CategoryTypes.Campground);
                        });

                        UpdateIntroSummary(CampgroundSummary);    
                        NavigationHelper.MakeBottomButtonActive(CampgroundRecreationLabel, CampgroundRecreationHighlightBar); 
                    }
                    else if (HasLocalItems)
                    {
                        MainThread.BeginInvokeOnMainThread(() => {
                            RecreationItemsCollectionView.ItemsSource = AllRecreationItems.Where(r => r.Category == Activity.CategoryTypes.Local);
                        });

                        UpdateIntroSummary(LocalSummary);
                        NavigationHelper.MakeBottomButtonActive(LocalRecreationLabel, LocalRecreationHighlightBar);
                    }

                    MainThread.BeginInvokeOnMainThread(() => {
                        // The page view model supplies the summary text and its visibility to the
                        // bindings.
                        RecreationItemsCollectionView.BindingContext = PageViewModel;
                    });
                }

                MainThread.BeginInvokeOnMainThread(() => {
                    // With only one category there is nothing to switch to, so the tab labels stay
                    // hidden.
                    slLabels.IsVisible = HasCampgroundItems && HasLocalItems;
                });
            }
            catch (Exception)
            {
                //suppress exceptions for this page so the user does not see errors
                AllRecreationItems.Clear();
                // Clearing the state lets a later appearance reload from scratch without duplicate
                // items.
                HasCampgroundItems = false;
                HasLocalItems = false;
                isDataBound = false;
            }
        }

        private void OnLocalRecreationButtonClicked(object sender, EventArgs e)
        {
            // Switches only when there is a campground list to switch away from, and does nothing
            // when the local label is already black.
            if (HasCampgroundItems && LocalRecreationLabel.TextColor != Color.Black)
            {
                NavigationHelper.MakeBottomButtonActive(LocalRecreationLabel, LocalRecreationHighlightBar);
                NavigationHelper.MakeBottomButtonInactive(CampgroundRecreationLabel, CampgroundRecreationHighlightBar);

                UpdateIntroSummary(LocalSummary);

                MainThread.BeginInvokeOnMainThread(() => {
                    // After the filter changes, the view scrolls back to the first item, so the
                    // new list starts at the top.
                    RecreationItemsCollectionView.ItemsSource = AllRecreationItems.Where(r => r.Category == Activity.CategoryTypes.Local);

                    //Scroll to top of collectionview
                    RecreationItemsCollectionView.ScrollTo(0, -1, ScrollToPosition.Start, true);
                });
            }
        }

        private void OnCampgroundRecreationButtonClicked(object sender, EventArgs e)
        {
            // Mirrors the local handler: it needs local items to leave and a campground label that
            // is not already black.
            if (HasLocalItems && CampgroundRecreationLabel.TextColor != Color.Black)
            {
                NavigationHelper.MakeBottomButtonActive(CampgroundRecreationLabel, CampgroundRecreationHighlightBar);
                NavigationHelper.MakeBottomButtonInactive(LocalRecreationLabel, LocalRecreationHighlightBar);

                UpdateIntroSummary(CampgroundSummary);

                MainThread.BeginInvokeOnMainThread(() => {
                    RecreationItemsCollectionView.ItemsSource = AllRecreationItems.Where(r => r.Category == Activity.CategoryTypes.Campground);

                    //Scroll to top of collectionview
                    RecreationItemsCollectionView.ScrollTo(0, -1, ScrollToPosition.Start, true);
                });
            }
        }

        private void UpdateIntroSummary(string summary)
        {
            // A null or empty summary hides the summary area instead of showing a blank block.
            MainThread.BeginInvokeOnMainThread(() => {
                PageViewModel.SummaryText = summary;
                PageViewModel.IsSummaryVisible = !string.IsNullOrEmpty(summary);
            });
        }

        private void Recreation_Clicked(object sender, EventArgs e)
        {
            ActivityViewModel activityModel;

            // Only a tapped Grid whose binding context is an activity view model navigates; any
            // other sender or context is ignored.
            Grid grid = sender as Grid;
            if (grid != null)
            {
                activityModel = grid.BindingContext as ActivityViewModel;
                if (activityModel != null)
                {
                    //Push To RecreationDetailPage
                    MainThread.BeginInvokeOnMainThread(async () => {
                        await Navigation.PushAsync(new RecreationDetailPage(activityModel));
                    });
                }
            }
        }

        // Event fired when page disappears
        protected override void OnDisappearing()
        {
            // Raised every time the page disappears, including when the detail page is pushed on
            // top of it.
            OnClosed?.Invoke(this, EventArgs.Empty);
        }
    }
}
