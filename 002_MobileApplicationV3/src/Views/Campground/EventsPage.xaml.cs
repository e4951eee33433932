/*
 * Shows a campground's events in two categories, campground and local, and lets two bottom buttons
 * switch which category the collection view lists. On its first appearance the page starts a load
 * that is not awaited: it fetches the campground and its events, wraps each description as HTML,
 * builds view models sized to half the page width, and notes which categories exist. The
 * campground list is shown first when it has items, and the switch buttons appear only when both
 * categories have items. An empty result shows the empty message instead of the list. Tapping an
 * item pushes a detail page, and leaving the page raises OnClosed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Renvedor.MobileApplicationV3.Helpers;
using Renvedor.MobileApplicationV3.Models;
using Renvedor.MobileApplicationV3.Models.Factories;
using Renvedor.MobileApplicationV3.Resx;
using Renvedor.MobileApplicationV3.ViewModels;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Renvedor.MobileApplicationV3.Views.Campground
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EventsPage : ContentPage
    {
        /// <summary>
        /// Set before the load starts so that appearing again does not load a second time; the
        /// catch block clears it so a failed load is retried on the next appearance.
        /// </summary>
        private bool bDataBinded;

        private IEventTracker _eventTracker;

        public EventsPage(int campgroundId)
        {
            InitializeComponent();
            _campgroundId = campgroundId;
            AllEventItems = new List<EventViewModel>();
            PageViewModel = new ActivityPageViewModel();
            _eventTracker = DependencyService.Get<IEventTracker>();
        }

        /// <summary>
        /// Raised from OnDisappearing, which also runs when another page, such as the event detail
        /// page, is pushed on top of this one.
        /// </summary>
        public event EventHandler<object> OnClosed;

        protected override void OnDisappearing()
        {
            OnClosed?.Invoke(this, EventArgs.Empty);
        }

        private int _campgroundId { get; set; }

        private List<EventViewModel> AllEventItems { get; set; }

        private ActivityPageViewModel PageViewModel { get; set; }

        private bool HasCampgroundItems { get; set; }

        private bool HasLocalItems { get; set; }

        private string EventSummary { get; set; }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            if (!bDataBinded)
            {
                bDataBinded = true;
                // Not awaited, so the analytics call below runs while the load is still in
                // progress; the load's own catch block handles its failures.
                DefaultDataBindAsync(_campgroundId).FireAndForgetSafeAsync();
            }
            var eventName = $"campground_{GetType().Name}";
            // After ConfigureAwait(false) the rest may run off the main thread, which is
            // acceptable because it only logs; a null user id is sent as an empty string.
            var logonId = await RenvedorApp.Current.Preferences.LoggedInUserID().ConfigureAwait(false);
            AnalyticsHelper.AddPageLoadEvent(eventName, null, logonId ?? "");
        }

        private async Task DefaultDataBindAsync(int campgroundId)
        {
            // For example, a page width of 360 gives a container of 180, and a density of 3 gives
            // 540 pixels, which GetDisplayPhotoHeight rounds up to 640.
            var photoContainerHeight = (int)(PageStack.Width / 2);
            var pixelImageWidth = (int)(photoContainerHeight * DeviceDisplay.MainDisplayInfo.Density);
            var displayPhotoHeight = GetDisplayPhotoHeight(pixelImageWidth);

            try
            {
                var bll = new CampgroundsBLL(RenvedorApp.Current.GetContentProfile());
                var campgroundModel = await bll.GetCampgroundAsync(campgroundId);

                // Get Events
                var eventItems = bll.GetCampgroundEvents(campgroundId);
                // Null when no intro summary is found, which hides the header summary below.
                EventSummary = bll.GetCampgroundIntroSummary(_campgroundId, IntroSummary.SummaryTypes.Events)?.Summary;
                if (eventItems?.Count > 0)
                {
                    foreach (var item in eventItems)
                    {
                        item.Description = Utilities.WrapHtmlFragment(item.Description);
                        AllEventItems.Add(EventViewModelFactory.Construct(item, campgroundModel.Alias, photoContainerHeight, displayPhotoHeight, 213, 427));

                        // Each flag is set at most once; an item that does not set the campground
                        // flag is then checked against the local category.
                        if (!HasCampgroundItems && item.Category == Event.CategoryTypes.Campground)
                        {
                            HasCampgroundItems = true;
                        }
                        else if (!HasLocalItems && item.Category == Event.CategoryTypes.Local)
                        {
                            HasLocalItems = true;
                        }
                    }

                    // Campground events take priority when both categories exist.
                    if (HasCampgroundItems)
                    {
                        // ItemsSource is a deferred Where query over AllEventItems, so it is
                        // evaluated again each time the view enumerates it.
                        EventItemsCollectionView.ItemsSource = AllEventItems.Where(r => r.Category == Event.CategoryTypes.Campground);
                        NavigationHelper.MakeBottomButtonActive(CampgroundEventLabel, CampgroundEventHighlightBar);
                    }
                    else if (HasLocalItems)
                    {
                        EventItemsCollectionView.ItemsSource = AllEventItems.Where(r => r.Category == Event.CategoryTypes.Local);
                        NavigationHelper.MakeBottomButtonActive(LocalEventLabel, LocalEventHighlightBar);
                    }

                    //Set up header
                    PageViewModel.SummaryText = EventSummary;
                    PageViewModel.IsSummaryVisible = !string.IsNullOrEmpty(EventSummary);
                    EventItemsCollectionView.BindingContext = PageViewModel;
                }
                else
                {
                    EventItemsCollectionView.IsVisible = false;
                    lEmptyMessage.IsVisible = true;
                }
                // The category switch is only useful, and only shown, when both lists have items.
                slLabels.IsVisible = HasCampgroundItems && HasLocalItems;
            }
            catch (Exception)
            {
                // Resets the state so a retry starts from an empty list instead of adding
                // duplicate view models.
                AllEventItems.Clear();
                HasCampgroundItems = false;
                HasLocalItems = false;
                bDataBinded = false;
            }
        }

        /// <summary>
        /// Rounds a pixel size up to one of three sizes: 540 becomes 640, 200 becomes 320, and
        /// anything above 640 becomes 1280.
        /// </summary>
        private static int GetDisplayPhotoHeight(int calculatedPhotoHeight)
        {
            if (calculatedPhotoHeight <= 320)
            {
                return 320;
            }

            if (calculatedPhotoHeight <= 640)
            {
                return 640;
            }

            return 1280;
        }

        private void OnLocalEventButtonClicked(object sender, EventArgs e)
        {
            // A label whose text is black is treated as the tab already selected, so tapping it
            // again does nothing.
            if (HasLocalItems && LocalEventLabel.TextColor != Color.Black)
            {
                NavigationHelper.MakeBottomButtonActive(LocalEventLabel, LocalEventHighlightBar);
                NavigationHelper.MakeBottomButtonInactive(CampgroundEventLabel, CampgroundEventHighlightBar);
                EventItemsCollectionView.ItemsSource = AllEventItems.Where(r => r.Category == Event.CategoryTypes.Local);
                // Scrolls back to the first item after the source changes; posting the call to the
                // main thread lets it run after the new source has been applied.
                MainThread.BeginInvokeOnMainThread(() => EventItemsCollectionView.ScrollTo(0, -1, ScrollToPosition.Start, true));
            }
        }

        private void OnCampgroundEventButtonClicked(object sender, EventArgs e)
        {
            if (HasCampgroundItems && CampgroundEventLabel.TextColor != Color.Black)
            {
                NavigationHelper.MakeBottomButtonActive(CampgroundEventLabel, CampgroundEventHighlightBar);
                NavigationHelper.MakeBottomButtonInactive(LocalEventLabel, LocalEventHighlightBar);
                EventItemsCollectionView.ItemsSource = AllEventItems.Where(r => r.Category == Event.CategoryTypes.Campground);
                MainThread.BeginInvokeOnMainThread(() => EventItemsCollectionView.ScrollTo(0, -1, ScrollToPosition.Start, true));
            }
        }

        /// <summary>
        /// Acts only when the sender is a Grid bound to an EventViewModel; any other sender is
        /// ignored.
        /// </summary>
        private void Event_Clicked(object sender, EventArgs e)
        {
            if (sender is Grid viewCell)
            {
                if (viewCell.BindingContext is EventViewModel eventModel)
                {
                    MainThread.BeginInvokeOnMainThread(async () =>
                    {
                        await Navigation.PushAsync(new EventDetailPage(eventModel));
                    });
                }
            }
        }
    }
}
