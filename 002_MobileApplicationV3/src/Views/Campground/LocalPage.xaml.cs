/*
 * Loads a campground's local attractions, activities in the local category and local events, and
 * shows each group in its own collection view, with a strip of tab labels to switch between them.
 * The constructor only prepares empty lists and a shared page view model. The first OnAppearing
 * starts DefaultDataBindAsync, which reads data through CampgroundsBLL, builds item view models
 * through factories and queues the control updates onto the main thread. The bDataBinded flag, the
 * Has flags and the summaries are the state that loading leaves for SetActiveItem and the tab
 * handlers. Tapping an item opens its detail page, and OnDisappearing raises OnClosed.
 */
using Renvedor.MobileApplicationV3.Helpers;
using Renvedor.MobileApplicationV3.Models;
using Renvedor.MobileApplicationV3.Models.Factories;
using Renvedor.MobileApplicationV3.Resx;
using Renvedor.MobileApplicationV3.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Renvedor.MobileApplicationV3.Views.Campground
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LocalPage : ContentPage
    {
        /// <summary>
        /// Nothing is loaded here; the campground id is kept so the first OnAppearing can load it.
        /// The lists start empty because DefaultDataBindAsync only appends to them, and the one
        /// LocalPageViewModel becomes the BindingContext of all three collection views.
        /// </summary>
        public LocalPage(int campgroundId)
        {
            InitializeComponent();
            _campgroundId = campgroundId; 

            AttractionItems = new List<AttractionViewModel>();
            RecreationItems = new List<ActivityViewModel>();
            EventItems = new List<EventViewModel>();

            PageViewModel = new LocalPageViewModel();
            _eventTracker = DependencyService.Get<IEventTracker>();
        }

        /// <summary>
        /// Set to true before loading starts so that later appearances, such as coming back from a
        /// detail page, don't load and append the items a second time; the catch block resets it so
        /// the next appearance tries again.
        /// </summary>
        private bool bDataBinded = false;
        private IEventTracker _eventTracker;

        /// <summary>
        /// Raised from OnDisappearing, so subscribers hear about every time the page leaves view,
        /// not just its final removal.
        /// </summary>
        public event EventHandler<object> OnClosed;
        protected override void OnDisappearing()
        {
            OnClosed?.Invoke(this, EventArgs.Empty);
        }

        int _campgroundId { get; set; }
        private List<AttractionViewModel> AttractionItems { get; set; }
        private List<ActivityViewModel> RecreationItems { get; set; }
        private List<EventViewModel> EventItems { get; set; }
        private LocalPageViewModel PageViewModel { get; set; }

        /// <summary>
        /// Set during loading; they decide which tab is selected first and whether the tab label
        /// strip is shown.
        /// </summary>
        private bool HasAttractionItems { get; set; }
        private bool HasRecreationItems { get; set; }
        private bool HasEventItems { get; set; }

        /// <summary>
        /// Come from the intro summary list and stay null when that list has no entry of the
        /// matching type.
        /// </summary>
        private string AttractionSummary { get; set; }
        private string RecreationSummary { get; set; }
        private string EventSummary { get; set; }

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            if (!bDataBinded)
            {
                bDataBinded = true;
                // The load is not awaited, so the analytics event below is recorded while the data
                // may still be loading.
                this.DefaultDataBindAsync(_campgroundId).FireAndForgetSafeAsync(null);
            }

            // For this page the event name is "campground_LocalPage".
            string eventName = "campground_" + this.GetType().Name;
            // A null user id is sent as an empty string.
            AnalyticsHelper.AddPageLoadEvent(eventName, null, (await RenvedorApp.Current.Preferences.LoggedInUserID().ConfigureAwait(false)) ?? "");
        }

        private async Task DefaultDataBindAsync(int campgroundId)
        {
            var displayInfo = DeviceDisplay.MainDisplayInfo;

            var oOrientation = displayInfo.Orientation;

            // The photo container is half the page stack's width, converted to device pixels on
            // the next line. Example: width 400 and density 2.5 give a height of 200, then 500
            // pixels, which GetDisplayPhotoHeight rounds up to 640.
            int photoContainerHeight = (int)(PageStack.Width / 2.0);
            int photoContainerHeightDensity = (int)(photoContainerHeight * displayInfo.Density);

            int displayPhotoHeight = GetDisplayPhotoHeight(photoContainerHeightDensity);

            try
            {
                CampgroundsBLL campgroundsBll = new CampgroundsBLL(RenvedorApp.Current.GetContentProfile());
                Models.Campground campground = await campgroundsBll.GetCampgroundAsync(campgroundId, false);
                List<Attraction> attractionsList = campgroundsBll.GetCampgroundAttractions(campgroundId);
                List<Activity> activitiesList = campgroundsBll.GetCampgroundActivities(campgroundId);
                // Only activities in the Local category are kept; events are filtered by category
                // in the BLL call itself.
                activitiesList = activitiesList.Where(x => x.Category == Activity.CategoryTypes.Local).ToList();
                List<Event> eventsList = campgroundsBll.GetCampgroundEvents(campgroundId, Event.CategoryTypes.Local);
                List<IntroSummary> campgroundSummaryList = campgroundsBll.GetCampgroundIntroSummary(_campgroundId);

                if (campgroundSummaryList != null)
                {
                    // Find takes the first entry of each summary type, and the null-conditional
                    // leaves the summary null when there is none.
                    AttractionSummary = campgroundSummaryList.Find(x => x.SummaryType == IntroSummary.SummaryTypes.Attractions)?.Summary;
                    RecreationSummary = campgroundSummaryList.Find(x => x.SummaryType == IntroSummary.SummaryTypes.LocalAreaRecreation)?.Summary;
                    EventSummary = campgroundSummaryList.Find(x => x.SummaryType == IntroSummary.SummaryTypes.Events)?.Summary;
                }

                // A null list makes the comparison false, just like an empty one, so the section
                // is skipped and its frame is not made visible.
                if (attractionsList?.Count > 0)
                {
                    HasAttractionItems = true;
                    foreach (Attraction oAttraction in attractionsList)
                    {
                        // The description is rewritten in place on the model object before its
                        // view model is built from it.
                        oAttraction.Description = Utilities.WrapHtmlFragment(oAttraction.Description, true);
                        // Thumbnail and full photo widths are fixed at 213 and 427, while both
                        // heights come from the page width computed above.
                        AttractionItems.Add(
                            AttractionViewModelFactory.Construct(
                                oAttraction,
                                campground.Alias,
                                photoContainerHeight,
                                displayPhotoHeight,
                                photoThumbWidth: 213,
                                photoFullWidth: 427));
                    }

                    PageViewModel.AttractionSummaryText = AttractionSummary;
                    PageViewModel.IsAttractionSummaryVisible = !string.IsNullOrEmpty(AttractionSummary);

                    // BeginInvokeOnMainThread only queues the work, so these control updates may
                    // run after the method has gone on to the next section.
                    MainThread.BeginInvokeOnMainThread(() =>
                    {
                        AttractionFrame.IsVisible = true;
                        AttractionItemsCollectionView.ItemsSource = AttractionItems;
                        AttractionItemsCollectionView.BindingContext = PageViewModel;
                    });
                }
                if (activitiesList?.Count > 0)
                {
                    HasRecreationItems = true;
                    foreach (Activity oActivity in activitiesList)
                    {
                        oActivity.Description = Utilities.WrapHtmlFragment(oActivity.Description, true);
                        RecreationItems.Add(
                            ActivityViewModelFactory.Construct(oActivity,
                                campground.Alias,
                                false,
                                photoContainerHeight,
                                displayPhotoHeight,
                                photoThumbWidth: 213,
                                photoFullWidth: 427)
                            );
                    }

                    // The summary is shown only when it is non-empty; a null or empty summary
                    // hides it.
                    PageViewModel.RecreationSummaryText = RecreationSummary;
                    PageViewModel.IsRecreationSummaryVisible = !string.IsNullOrEmpty(RecreationSummary);

                    MainThread.BeginInvokeOnMainThread(() =>
                    {
                        RecreationFrame.IsVisible = true;
                        RecreationItemsCollectionView.ItemsSource = RecreationItems;
                        RecreationItemsCollectionView.BindingContext = PageViewModel;
                    });
                }
                if (eventsList?.Count > 0)
                {
                    HasEventItems = true;
                    foreach (Event oEvent in eventsList)
                    {
                        oEvent.Description = Utilities.WrapHtmlFragment(oEvent.Description, true);
                        // The event factory receives 213 and 427 as photoContainerWidth and
                        // photoWidth, under names that differ from the other two factories.
                        EventItems.Add(
                            EventViewModelFactory.Construct(
                                oEvent,
                                campground.Alias,
                                photoContainerHeight,
                                displayPhotoHeight,
                                photoContainerWidth: 213,
                                photoWidth: 427));
                    }

                    PageViewModel.EventSummaryText = EventSummary;
                    PageViewModel.IsEventSummaryVisible = !string.IsNullOrEmpty(EventSummary);

                    MainThread.BeginInvokeOnMainThread(() =>
                    {
                        EventFrame.IsVisible = true;
                        EventItemsCollectionView.ItemsSource = EventItems;
                        EventItemsCollectionView.BindingContext = PageViewModel;
                    });
                }

                // The first tab selected is the first non-empty section, in the order attractions,
                // recreation, events. With no items at all, no tab is selected.
                if (HasAttractionItems)
                {
                    SetActiveItem("Attraction");
                }
                else if (HasRecreationItems)
                {
                    SetActiveItem("Recreation");
                }
                else if (HasEventItems)
                {
                    SetActiveItem("Event");
                }

                MainThread.BeginInvokeOnMainThread(() =>
                {
                    // The tab strip appears only when at least two sections have items. For
                    // example, attractions and events give true, while recreation alone gives
                    // false.
                    slLabels.IsVisible = HasAttractionItems && (HasRecreationItems || HasEventItems) || 
                                         HasRecreationItems && HasEventItems;
                });

            }
            catch (Exception ex)
            {
                // Clears the lists and flags and allows a reload on the next appearance. Controls
                // already updated by queued main-thread work are left as they are.
                System.Diagnostics.Debug.WriteLine(ex);
                AttractionItems = new List<AttractionViewModel>();
                RecreationItems = new List<ActivityViewModel>();
                EventItems = new List<EventViewModel>();
                HasAttractionItems = false;
                HasRecreationItems = false;
                HasEventItems = false;
                bDataBinded = false;
            }
        }
        /// <summary>
        /// Rounds the pixel height up to one of three sizes: up to 320 gives 320, 321 to 640 gives
        /// 640, and anything larger gives 1280.
        /// </summary>
        private static int GetDisplayPhotoHeight(int calculatedPhotoHeight)
        {
            if (calculatedPhotoHeight <= 320)
                return 320;
            if (calculatedPhotoHeight <= 640)
                return 640;
            return 1280;
        }
        /// <summary>
        /// Does nothing when the label's text is already black.
        /// </summary>
        private void OnAttractionButtonClicked(object sender, EventArgs e)
        {
            if (AttractionLabel.TextColor != Color.Black)
            {
                SetActiveItem("Attraction");
            }
        }

        private void OnRecreationButtonClicked(object sender, EventArgs e)
        {
            if (RecreationLabel.TextColor != Color.Black)
            {
                SetActiveItem("Recreation");
            }
        }

        private void OnEventButtonClicked(object sender, EventArgs e)
        {
            if (EventLabel.TextColor != Color.Black)
            {
                SetActiveItem("Event");
            }
        }

        /// <summary>
        /// Any string other than "Recreation" or "Event", including "Attraction", falls into the
        /// default branch. The visibility changes are queued to the main thread, but the
        /// NavigationHelper styling calls run right away on the caller's thread.
        /// </summary>
        private void SetActiveItem(string sButton)
        {
            switch (sButton)
            {
                case "Recreation":
                    MainThread.BeginInvokeOnMainThread(() =>
                    {
                        AttractionItemsCollectionView.IsVisible = false;
                        EventItemsCollectionView.IsVisible = false;

                        RecreationItemsCollectionView.IsVisible = true;
                    });

                    // The chosen label and bar get the active styling, and the other two get the
                    // inactive styling.
                    NavigationHelper.MakeBottomButtonActive(RecreationLabel, RecreationHighlightBar);
                    NavigationHelper.MakeBottomButtonInactive(AttractionLabel, AttractionHighlightBar);
                    NavigationHelper.MakeBottomButtonInactive(EventLabel, EventHighlightBar);
                    break;

                case "Event":
                    MainThread.BeginInvokeOnMainThread(() =>
                    {
                        AttractionItemsCollectionView.IsVisible = false;
                        RecreationItemsCollectionView.IsVisible = false;

                        EventItemsCollectionView.IsVisible = true;
                    });

                    NavigationHelper.MakeBottomButtonActive(EventLabel, EventHighlightBar);
                    NavigationHelper.MakeBottomButtonInactive(AttractionLabel, AttractionHighlightBar);
                    NavigationHelper.MakeBottomButtonInactive(RecreationLabel, RecreationHighlightBar);
                    break;

                default:
                    MainThread.BeginInvokeOnMainThread(() =>
                    {
                        RecreationItemsCollectionView.IsVisible = false;
                        EventItemsCollectionView.IsVisible = false;

                        AttractionItemsCollectionView.IsVisible = true;
                    });

                    NavigationHelper.MakeBottomButtonActive(AttractionLabel, AttractionHighlightBar);
                    NavigationHelper.MakeBottomButtonInactive(RecreationLabel, RecreationHighlightBar);
                    NavigationHelper.MakeBottomButtonInactive(EventLabel, EventHighlightBar);
                    break;
            }
        }

        /// <summary>
        /// Reacts only when the sender is a Grid bound to an ActivityViewModel; the bound model is
        /// passed directly to the detail page.
        /// </summary>
        private void Recreation_Clicked(object sender, EventArgs e)
        {
            if (sender is Grid gridObj)
            {
                if (gridObj.BindingContext is ActivityViewModel activityModel)
                {
                    MainThread.BeginInvokeOnMainThread(async () =>
                    {
                        await this.Navigation.PushAsync(new RecreationDetailPage(activityModel));
                    });
                }
            }
        }

        /// <summary>
        /// Like Recreation_Clicked, but for an EventViewModel, opening EventDetailPage.
        /// </summary>
        private void Event_Clicked(object sender, EventArgs e)
        {
            if (sender is Grid gridObj)
            {
                if (gridObj.BindingContext is EventViewModel eventModel)
                {
                    MainThread.BeginInvokeOnMainThread(async () =>
                    {
                        await this.Navigation.PushAsync(new EventDetailPage(eventModel));
                    });
                }
            }
        }

        /// <summary>
        /// Like Recreation_Clicked, but for an AttractionViewModel, opening AttractionDetailPage.
        /// </summary>
        private void Attraction_Clicked(object sender, EventArgs e)
        {
            if (sender is Grid gridObj)
            {
                if (gridObj.BindingContext is AttractionViewModel attractionModel)
                {
                    MainThread.BeginInvokeOnMainThread(async () =>
                    {
                        await this.Navigation.PushAsync(new AttractionDetailPage(attractionModel));
                    });
                }
            }
        }
    }
}
