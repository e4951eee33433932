/*
 * Shows one campground's home page and handles the buttons on it. The constructor fetches the
 * campground through CampgroundsBLL in a fire-and-forget DefaultDataBindAsync. If that returns a
 * campground, every construct and bind task starts at once and each is awaited as it finishes. If
 * no campground comes back, or the fetch throws, the content is hidden and an error grid is shown.
 * The tap handlers read the loaded _campground, so they depend on that load having finished.
 * Display-size changes and OnAppearing both reapply the action-button layout and accessible font
 * sizes.
 */
using SkiaSharp.Extended.UI.Controls;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;

using Renvedor.MobileApplicationV3.Models;
using Renvedor.MobileApplicationV3.Models.Factories;
using Renvedor.MobileApplicationV3.Models.Factories.Campgrounds;
using Renvedor.MobileApplicationV3.Views.Shared;
using Renvedor.MobileApplicationV3.ViewModels;
using Renvedor.MobileApplicationV3.ViewModels.Campgrounds;
using Renvedor.MobileApplicationV3.Helpers;
using Renvedor.MobileApplicationV3.Resx;

using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Rg.Plugins.Popup.Extensions;

namespace Renvedor.MobileApplicationV3.Views.Campground
{
    public partial class HomePage : ContentPage
    {
        // campgroundId
        private int _campgroundId;
        // services
        private ContentProfile _contentProfile;
        /// <summary>
        /// Used to choose photo request widths for blogs, extended stays and groups, and passed to
        /// AccountsBLL when favorites are synced.
        /// </summary>
        private DeviceProfile _deviceProfile;
        // data objects
        private Models.Campground _campground;
        // business
        private CampgroundsBLL CampgroundsBLL;
        /// <summary>
        /// Created only once a campground has loaded, with a single site-map Photo built from the
        /// campground's name and SiteMapImage.
        /// </summary>
        private ImageBrowserBLL ImageBrowserBLL;
        // parts of data objects
        private List<CampgroundMenuItem> _menuItems;
        /// <summary>
        /// These collections and view models are filled in by the construct and bind tasks that
        /// DefaultDataBindAsync starts.
        /// </summary>
        private ObservableCollection<AmenityViewModel> amenityViewModels;
        private List<Review> _reviews;
        private ObservableCollection<HotDealViewModel> _hotDealViewModels;
        // additional viewmodels
        private ObservableCollection<BlogPostViewModel> _blogPostsViewModels;
        /// <summary>
        /// Built only from the first extended stay, and stays null when the campground has none.
        /// </summary>
        private ExtendedStaysViewModel _extendedStayViewModel;
        /// <summary>
        /// Stays null when the campground or its group lookup comes back null.
        /// </summary>
        private GroupViewModel _campgroundGroupViewModel;
        // event tracker
        private IEventTracker _eventTracker;

        /// <summary>
        /// Sets up services, binds the hot-deals collection and starts the data load without
        /// awaiting it, so the constructor returns before any campground data exists.
        /// </summary>
        public HomePage(int campgroundId)
        {
            InitializeComponent();
            // The menu template is assigned in code right after InitializeComponent, before any
            // menu items are bound.
            MenuCollectionView.ItemTemplate = CreateMenuItemTemplate();

            _campgroundId = campgroundId;
            _eventTracker = DependencyService.Get<IEventTracker>();
            _contentProfile = RenvedorApp.Current.GetContentProfile();
            _deviceProfile = RenvedorApp.Current.GetDeviceProfile();

            CampgroundsBLL = new CampgroundsBLL(_contentProfile);

            // Passing null means no error handler is given to FireAndForgetSafeAsync for the
            // background load.
            IErrorHandler errorHandler = null;

            // Both the hot-deals collection and the ItemsSource link are created in a main-thread
            // callback, so they may not exist yet when the constructor returns.
            MainThread.BeginInvokeOnMainThread(() =>
            {
                _hotDealViewModels = new ObservableCollection<HotDealViewModel>();

                collectionDeals.ItemsSource = _hotDealViewModels;
            });
            // Starts empty, so the field is not null even when the campground has no blog posts.
            _blogPostsViewModels = new ObservableCollection<BlogPostViewModel>();

            DefaultDataBindAsync().FireAndForgetSafeAsync(errorHandler);

            // The page subscribes here for display changes such as rotation, which rerun the
            // layout and font-size setup.
            DeviceDisplay.MainDisplayInfoChanged += OnMainDisplayInfoChanged;
        }

        /// <summary>
        /// Reapplies button layout and accessible sizing each time the page appears, then logs a
        /// page-load analytics event.
        /// </summary>
        protected override async void OnAppearing()
        {
            SetLayoutForActionButtons();

            // With accessible font sizes the review list is given a fixed height of 200 and its
            // header font is adjusted.
            if (AccessibilityHelper.HasAccessibleFontSizes)
            {
                collectionReview.HeightRequest = 200;
                SetReviewsHeaderFontSize();
            }

            // The type name is HomePage, so the page id becomes "campground_HomePage".
            string pageId = "campground_" + this.GetType().Name;

            // A null user id is sent to analytics as an empty string.
            var loggedInUserId = await RenvedorApp.Current.Preferences.LoggedInUserID().ConfigureAwait(false);

            AnalyticsHelper.AddPageLoadEvent(pageId, null, loggedInUserId ?? "");
        }

        #region Construct and Bind Methods

        // Constructors
        private async Task ConstructBlogItems()
        {
            await Task.Run(() =>
            {
                // When BlogPosts is null the comparison is false, so the empty collection from the
                // constructor is kept.
                if (_campground.BlogPosts?.Count > 0)
                {
                    // Newest posts come first because the built view models are sorted by
                    // OrderDateTime, descending.
                    _blogPostsViewModels = new ObservableCollection<BlogPostViewModel>(
                        BlogFactory.Construct(_campground.BlogPosts, _campground.Alias, PhotoHelper.GetPhotoRequestMaxWidth(_deviceProfile)).OrderByDescending(x => x.OrderDateTime));
                }
            }).ConfigureAwait(false);
        }

        private async Task ConstructExtendedStays()
        {
            await Task.Run(() =>
            {
                // Only ExtendedStays[0] is used; any further stays are ignored.
                if (_campground.ExtendedStays?.Any() == true)
                {
                    _extendedStayViewModel = ExtendedStayFactory.ConstructExtendStayViewModel(_campground.ExtendedStays[0], PhotoHelper.GetPhotoRequestMaxWidth(_deviceProfile));
                }
            }).ConfigureAwait(false);
        }

        private async Task ConstructGroupViewModel()
        {
            await Task.Run(() =>
            {
                // The group is looked up by the loaded campground's ID and named after the
                // campground.
                if (_campground != null)
                {
                    var campgroundGroup = CampgroundsBLL.GetCampgroundGroup(_campground.CampgroundID);

                    if (campgroundGroup != null)
                    {
                        _campgroundGroupViewModel = GroupFactory.Construct(campgroundGroup, _deviceProfile, _campground.Name);
                    }
                }
            }).ConfigureAwait(false);
        }

        /// <summary>
        /// Runs in the background from the constructor. It fetches the campground, then runs every
        /// section's build step at the same time.
        /// </summary>
        private async Task DefaultDataBindAsync()
        {
            try
            {
                // A null result is treated as "campground not found" and leads to the error grid
                // in the else branch below.
                _campground = await CampgroundsBLL.GetCampgroundAsync(_campgroundId, true);

                if (_campground != null)
                {
                    // The site map is wrapped as a Photo so the image browser can show it like any
                    // other picture.
                    Photo sitemap = new Photo
                    {
                        Title = _campground.Name + " Site Map",
                        Url = _campground.SiteMapImage,
                    };
                    ImageBrowserBLL = new ImageBrowserBLL(sitemap);

                    // Each method call in the initializer starts its task right away, so all
                    // sections load at the same time rather than one after another.
                    var tasks = new List<Task>
                    {
                        // Header
                        BindCampgroundHeaderLogoAsync(),
                        // Blogs
                        ConstructBlogItems(),
                        // Extended Stay
                        ConstructExtendedStays(),
                        // Groups
                        ConstructGroupViewModel(),
                        // Info
                        BindCampgroundHotDealsAsync(),
                        BindCampgroundRatingAsync(),
                        BindCampgroundAlertAsync(),
                        BindSpecialConditionAlertAsync(),
                        BindCampgroundDatesAsync(),
                        BindCampgroundAddressAsync(),
                        // Amenities
                        BindCampgroundAmenitiesAsync(),
                        // Recreation
                        BindCampgroundRecreationAsync(),
                        // About
                        BindCampgroundDescriptionAsync(),
                        BindCampgroundSegmentationAsync(),
                        // Reviews
                        BindCampgroundReviewsAsync(),
                        // Campground Menu
                        BindMenuItems(),
                        // Possible Collections
                        BindCampgroundGeneralInformation(),
                        //Add campground to recent list
                        AddCampgroundToRecent(_contentProfile, _campground.CampgroundID),
                        //Accent Images,
                        BindAccentImages()
                    };

                    // Task.WhenAny returns a finished task without rethrowing its exception. A
                    // faulted section is removed like a finished one and does not reach the catch
                    // below; the loop just ends once every task is done.
                    while (tasks.Any())
                    {
                        var finishedTask = await Task.WhenAny(tasks);
                        tasks.Remove(finishedTask);
                    }
                }
                else
                {
                    // The content scroll view is hidden and the error grid is shown when no
                    // campground came back.
                    svClpContent.IsVisible = false;
                    gError.IsVisible = true;
                }
            }
            catch (Exception)
            {
                // Reached when the fetch, the Photo or the ImageBrowserBLL setup throws.
                svClpContent.IsVisible = false;
                gError.IsVisible = true;
            }
        }

        #endregion

        #region Private Helpers

        /// <summary>
        /// Reapplies button spacing, font sizes and the reviews header size whenever the main
        /// display's info changes.
        /// </summary>
        private void OnMainDisplayInfoChanged(object sender, DisplayInfoChangedEventArgs e)
        {
            SetLayoutForActionButtons();
            SetReviewsHeaderFontSize();
        }

        /// <summary>
        /// Sets the four action-button icon labels to the page's icon font size and the four text
        /// labels to its text font size, on the main thread.
        /// </summary>
        private void SetFontSizesForActionButtons()
        {
            MainThread.BeginInvokeOnMainThread(() =>
            {
                List<Label> actionButtonsIcon = new List<Label>
                    {
                        EmailIconLabel,
                        FavoriteIconLabel,
                        SubscribeIconLabel,
                        DirectionsIconLabel
                    };

                List<Label> actionButtonsText = new List<Label>
                    {
                        EmailTextLabel,
                        FavoriteTextLabel,
                        SubscribeTextLabel,
                        DirectionsTextLabel
                    };

                foreach (var icon in actionButtonsIcon)
                {
                    icon.FontSize = this.GetIconFontSize();
                }

                foreach (var text in actionButtonsText)
                {
                    text.FontSize = this.GetTextFontSize();
                }
            });
        }

        private void SetLayoutForActionButtons()
        {
            // Small devices that use accessible font sizes get column spacing of 2 instead of 3,
            // which leaves more width for the larger text.
            ActionButtonsGrid.ColumnSpacing = AccessibilityHelper.IsSmallDeviceWithAccessibleFontSizes ? 2 : 3;
            SetFontSizesForActionButtons();
        }

        /// <summary>
        /// Builds a 400x400 static map image at zoom 10, with a red marker at the centre
        /// coordinates. The invariant culture keeps the decimal point, so 45.5 never becomes "45,5"
        /// on a French-culture device and the URL stays valid. %7C is the URL-encoded "|" that
        /// separates the marker style from its location.
        /// </summary>
        private ImageSource GetStaticMapImage(decimal lat, decimal lng)
        {
            string mapUri = "https://maps.googleapis.com/maps/api/staticmap?center="
                + lat.ToString(CultureInfo.InvariantCulture) + "," + lng.ToString(CultureInfo.InvariantCulture) + "&zoom=10&size=400x400&markers=color:red%7C"
                + lat.ToString(CultureInfo.InvariantCulture) + "," + lng.ToString(CultureInfo.InvariantCulture) + "&key=" + AppSettings.GoogleStaticMapsKey;

            return ImageSource.FromUri(new Uri(mapUri));
        }

        #endregion

        #region Events & Event Handlers

        /// <summary>
        /// A reservation page is pushed only while no modal page is open, so a quick double tap
        /// cannot stack two of them.
        /// </summary>
        private void OnBookTapped(object sender, EventArgs args)
        {
            MainThread.BeginInvokeOnMainThread(async () =>
            {
                if (Navigation.ModalStack.Count == 0)
                {
                    await Navigation.PushModalAsync(new ReservePage(_campground.CampgroundID, ""), true);
                }
            });
        }

        private void OnAlertTapped(object sender, EventArgs args)
        {
            MainThread.BeginInvokeOnMainThread(async () =>
            {
                // Shows the campground's Alert text in a popup.
                GenericTextDisplayPopup popupPageAlert = new GenericTextDisplayPopup(_campground.Alert);
                await Navigation.PushPopupAsync(popupPageAlert);
            });
        }

        private void OnSpecialConditionTapped(object sender, EventArgs e)
        {
            // Falls back to the default resource name when the special condition or its category
            // is null or empty. Title and Description on the next line are read without a null
            // check.
            string specialConditionCategory = string.IsNullOrEmpty(_campground.SpecialCondition?.Category) ? AppResources.SpecialCondition_DefaultName : _campground.SpecialCondition.Category;

            var specialConditionPage = new SpecialConditionPage(specialConditionCategory, _campground.SpecialCondition.Title, _campground.SpecialCondition.Description, _campground.Alias);

            MainThread.BeginInvokeOnMainThread(async () =>
            {
                await Navigation.PushAsync(specialConditionPage).ConfigureAwait(false);
            });
        }

        private void OnCallTapped(object sender, EventArgs args)
        {
            // The "no phone number" alert appears only when both the information and reservation
            // numbers are empty; otherwise the popup receives both, and either may be empty.
            if (string.IsNullOrEmpty(_campground.PhoneNumberInformation) && string.IsNullOrEmpty(_campground.PhoneNumberReservation))
            {
                MainThread.BeginInvokeOnMainThread(async () =>
                {
                    await DisplayAlert("Call Campground", "This campground does not have a phone number registered.", "OK");
                });
            }
            else
            {
                try
                {
                    // The try covers building the popup, but the push runs later on the main
                    // thread, so an exception thrown while pushing is not caught here.
                    PhonePopup popupPage = new PhonePopup(_campground.PhoneNumberInformation, _campground.PhoneNumberReservation);
                    MainThread.BeginInvokeOnMainThread(async () =>
                    {
                        await Navigation.PushPopupAsync(popupPage); 
                    });
                }
                catch (Exception)
                {
                    MainThread.BeginInvokeOnMainThread(async () =>
                    {
                        await DisplayAlert("Call Campground", "There was an issue when trying to call the campground.", "OK");
                    });
                }
            }
        }

        private void OnEmailTapped(object sender, EventArgs args)
        {
            // Same pattern as the call button: the alert appears only when both addresses are
            // empty, and the popup receives both.
            if (string.IsNullOrEmpty(_campground.EmailAddress) && string.IsNullOrEmpty(_campground.ReservationEmailAddress))
            {
                MainThread.BeginInvokeOnMainThread(async () =>
                {
                    await DisplayAlert("Email Campground", "This campground does not have an email address registered.", "OK");
                });
            }
            else
            {
                try
                {
                    EmailPopup popupPage = new EmailPopup(_campground.EmailAddress, _campground.ReservationEmailAddress);
                    MainThread.BeginInvokeOnMainThread(async () =>
                    {
                        await Navigation.PushPopupAsync(popupPage);
                    });
                }
                catch (Exception)
                {
                    MainThread.BeginInvokeOnMainThread(async () =>
                    {
                        await DisplayAlert("Email Campground", "There was an issue when trying to send email.", "OK");
                    });
                }
            }
        }

        /// <summary>
        /// Switches the favorite state. It saves the change to preferences, shows a short message
        /// and sends an analytics event, flips IsFavorite, and then syncs favorites for the
        /// logged-in user. It does nothing when Preferences is null.
        /// </summary>
        private async void OnFavoriteTapped(object sender, EventArgs args)
        {
            if (RenvedorApp.Current.Preferences == null)
            {
                return;
            }
            var _accountsBLL = new AccountsBLL(_deviceProfile, _contentProfile);
            var userID = await RenvedorApp.Current.Preferences.LoggedInUserID();
            // The icon is updated before the preference work is awaited, so the tap is shown right
            // away.
            ChangeIconFamily(sender, false);
            if (_campground.IsFavorite)
            {
                await RenvedorApp.Current.Preferences.DeleteFavoriteCampgroundAsync(_campgroundId);
                RenvedorApp.Current.MessageManager.ShortAlert(string.Format(AppResources.Campground_Favorite_Remove_Alert, _campground.Name));
                _eventTracker.SendEvent("campground_unfavorited", new Dictionary<string, string> { { "campground_id", _campgroundId.ToString() }, { "user_id", userID } } );
            }
            else
            {
                await RenvedorApp.Current.Preferences.AddFavoriteCampgroundAsync(_campgroundId);
                RenvedorApp.Current.MessageManager.ShortAlert(string.Format(AppResources.Campground_Favorite_Alert, _campground.Name));
                _eventTracker.SendEvent("campground_favorited", new Dictionary<string, string> { { "campground_id", _campgroundId.ToString() }, { "user_id", userID } } );
            }
            // The flag is flipped only after the add or delete has been awaited, so the branch
            // above used the old state.
            _campground.IsFavorite = !_campground.IsFavorite;

            // The sync runs last, after the local preference change, so it already includes the
            // new state.
            await _accountsBLL.SyncFavoriteCampgrounds(userID).ConfigureAwait(false);
        }

        /// <summary>
        /// Sends "campground_subscribed" or "campground_unsubscribed", chosen by isSubscribed. The
        /// event holds the page's _campgroundId and the user id, which is awaited while the
        /// dictionary is built.
        /// </summary>
        protected async void LogCampgroundSubscriptionChange(string campgroundID, bool isSubscribed)
        {
            String eventStr = "campground_subscribed";
            if (!isSubscribed)
            {
                eventStr = "campground_unsubscribed";
            }
            _eventTracker.SendEvent(eventStr, new Dictionary<string, string>
            {
                { "campground_id", _campgroundId.ToString() },
                { "user_id", await RenvedorApp.Current.Preferences.LoggedInUserID() }
            } );
        }

        #endregion
    }
}
