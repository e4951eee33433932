/*
 * Code-behind handlers for a campground detail page that read shared page state (the campground,
 * its id, profiles, deal, blog, group and extended-stay view models, reviews and an image
 * browser). The longest handler moves the device's single push-notification subscription between
 * campgrounds. It keeps the server preference list, the locally stored subscribed campgrounds, the
 * topic id and the campground's IsSubscribed flag in step. Menu and button handlers build child
 * pages and push them on the main thread, and helpers build the amenity summary list, switch the
 * follow icon between two font families and pick a header logo from the campground's segmentation.
 */
using Renvedor.MobileApplicationV3.Models;
using Renvedor.MobileApplicationV3.Models.Factories;
using Renvedor.MobileApplicationV3.Models.Rest;
using Renvedor.MobileApplicationV3.Resx;
using Renvedor.MobileApplicationV3.ViewModels;
using Renvedor.MobileApplicationV3.ViewModels.Campgrounds;
using Renvedor.MobileApplicationV3.Views.Campground.Reviews;
using Renvedor.MobileApplicationV3.Views.Default;
using Rg.Plugins.Popup.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Renvedor.MobileApplicationV3.Services;
using Matcha.BackgroundService;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Renvedor.MobileApplicationV3.Views.Campground
{
    public partial class HomePage : ContentPage
    {
        /// <summary>
        /// Event fired when "follow" is touched
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        async void OnSubscribeTapped(object sender, EventArgs args)
        {
            // Every step below runs inside this try, so any failed server call or storage write
            // ends in one generic alert. Steps already finished before the failure are not rolled
            // back.
            try
            {
                // Built fresh on each tap from the page's device and content profiles. All
                // preference reads and writes in this handler go through this one instance.
                PushNotificationsBLL manager = new PushNotificationsBLL(_deviceProfile, _contentProfile);
                

                // Get the current preferences
                var preferences = await manager.GetNotificationPreferencesAsync();

                // The page counts as followed only when a preference for this campground exists
                // and its type is not None. A None record for this campground falls through to the
                // branches below, where it can be reused.
                if (preferences.NotificationPreferences.Any(x => x.CampgroundID == _campgroundId && x.SubscriptionType != Models.PushNotificationsBLL.SubscriptionType.None))
                {
                    // Unsubscribe?
                    if (await DisplayAlert(AppResources.Campground_Subscribe_Title, AppResources.Campground_Unsubscribe_Message, AppResources.Campground_Action_Unsubscribe, AppResources._cancel))
                    {
                        //remove the preference
                        NotificationPreference pref = preferences.NotificationPreferences.FirstOrDefault(x => x.CampgroundID == _campgroundId); //should only return 1
                        // Guards against the list changing between the Any check and this lookup.
                        // Without a match, nothing is changed and no alert is shown.
                        if (pref != null)
                        {
                            // Unfollowing sets the existing record to None rather than deleting
                            // it. The record can later be switched back to All in the switch
                            // branch.
                            pref.SubscriptionType = Models.PushNotificationsBLL.SubscriptionType.None;
                            await manager.UpdateNotificationPreferenceAsync(pref);

                            // Local state is cleared after the server update, so a failed server
                            // call leaves the local settings untouched.
                            await RenvedorApp.Current.Preferences.DeleteSubscribedCampgroundAsync(_campgroundId);
                            // An empty string clears the stored topic id, because no campground is
                            // followed after this step.
                            await RenvedorApp.Current.Preferences.SubscribedCampgroundTopicId(string.Empty);

                            // Updates the in-memory campground the page is showing, so later taps
                            // and bindings see the new state.
                            _campground.IsSubscribed = false;
                            LogCampgroundSubscriptionChange(_campgroundId.ToString(), false);

                            // Flips the tapped frame's icon between the regular and solid font
                            // families to mirror the new state.
                            this.ChangeIconFamily(sender);

                            // The confirmation text is formatted with the campground name.
                            RenvedorApp.Current.MessageManager.ShortAlert(String.Format(AppResources.Campground_Unsubscribe_Alert, _campground.Name));
                        }
                    }
                }
                else if (preferences.NotificationPreferences.Any(x => x.SubscriptionType != Models.PushNotificationsBLL.SubscriptionType.None))
                {
                    // First cannot throw here, because the Any check just above found at least one
                    // active preference. This is the campground that is currently followed.
                    var pref = preferences.NotificationPreferences.First(x => x.SubscriptionType != Models.PushNotificationsBLL.SubscriptionType.None);

                    // Only needed to look up campground names for the prompt and for the loop
                    // below.
                    CampgroundsBLL bll = new CampgroundsBLL(_contentProfile);
                    // Loaded so the confirmation can name both campgrounds, e.g. "switch from A to
                    // B".
                    Models.Campground lastCampground = await bll.GetCampgroundAsync(pref.CampgroundID, false);

                    // Switch the subscription?
                    if (await DisplayAlert(AppResources.Campground_Subscribe_Title, String.Format(AppResources.Campground_Subscribe_SecondMessage, lastCampground.Name, _campground.Name), AppResources.Campground_Action_Subscribe, AppResources._cancel))
                    {
                        // Starts as the already loaded campground, so the common case of one
                        // active preference needs no second fetch.
                        var camp = lastCampground;
                        // Turns off every active preference, not just the first one. Only one
                        // campground stays followed afterwards, even if the list held several.
                        foreach (var preference in preferences.NotificationPreferences.Where(x => x.SubscriptionType != Models.PushNotificationsBLL.SubscriptionType.None))//should return one result
                        {
                            // Each record is set to None and sent on its own call, so a failure
                            // partway leaves the earlier ones already turned off.
                            preference.SubscriptionType = Models.PushNotificationsBLL.SubscriptionType.None;
                            await manager.UpdateNotificationPreferenceAsync(preference);

                            // Removes each old campground from the locally stored set, keyed by
                            // that preference's id.
                            await RenvedorApp.Current.Preferences.DeleteSubscribedCampgroundAsync(preference.CampgroundID);


                            // Fetches the campground only when the id differs from the one loaded
                            // for the prompt. With one active preference, no extra request is
                            // made.
                            if (preference.CampgroundID != lastCampground.CampgroundID)
                                camp = await bll.GetCampgroundAsync(preference.CampgroundID, false);
                            // Sets the flag on the fetched object, not on _campground. The page's
                            // own campground is only updated after the loop.
                            camp.IsSubscribed = false;

                            LogCampgroundSubscriptionChange(camp.CampgroundID.ToString(), false);
                        }

                        // Looks for a leftover record for this campground, such as one set to None
                        // by an earlier unfollow. Reusing it avoids adding a second record for the
                        // same campground.
                        NotificationPreference p = preferences.NotificationPreferences.FirstOrDefault(x => x.CampgroundID == _campgroundId);

                        // An existing record is switched back to All; otherwise a new preference
                        // is added.
                        if (p != null)
                        {
                            // All is the only subscription level this page ever sets when
                            // following.
                            p.SubscriptionType = Models.PushNotificationsBLL.SubscriptionType.All;
                            await manager.UpdateNotificationPreferenceAsync(p);

                        }
                        else
                        {
                            //set new subscription preference
                            Models.PushNotificationsBLL.DeviceType deviceType;
                            // Device.RuntimePlatform holds a platform name string, e.g. "Android".
                            // When that name matches no DeviceType member, TryParse returns false
                            // and no new preference is added.
                            if (Enum.TryParse(Device.RuntimePlatform, out deviceType))
                            {
                                // A new record needs the device type; an updated record keeps the
                                // one it already has.
                                await manager.AddNotificationPreferenceAsync(_campgroundId, deviceType, Models.PushNotificationsBLL.SubscriptionType.All);
                            }
                        }

                        //save in settings
                        await RenvedorApp.Current.Preferences.AddSubscribedCampgroundAsync(_campgroundId);

                        // The topic string for this campground is asked from the server after the
                        // preference is saved.
                        var topicString = await manager.GetTopicStringAsync(_campgroundId);
                        // An empty or null topic is not stored, so the topic id saved earlier
                        // stays as it was.
                        if (!string.IsNullOrEmpty(topicString))
                        {
                            await RenvedorApp.Current.Preferences.SubscribedCampgroundTopicId(topicString);
                        }


                        // Flag, log and icon are updated only after all the server and storage
                        // calls above have finished without an exception.
                        _campground.IsSubscribed = true;
                        LogCampgroundSubscriptionChange(_campground.CampgroundID.ToString(), true);

                        // No forceFavorite argument is passed, so a solid icon would flip back to
                        // regular.
                        this.ChangeIconFamily(sender);

                        // Only the new campground is named; the replaced one appears only in the
                        // prompt.
                        RenvedorApp.Current.MessageManager.ShortAlert(String.Format(AppResources.Campground_Subscribe_Alert, _campground.Name));
                    }
                }
                else
                {
                    // Subscribe?

                    if (await DisplayAlert(AppResources.Campground_Subscribe_Title, String.Format(AppResources.Campground_Subscribe_Message, _campground.Name), AppResources.Campground_Action_Subscribe, AppResources._cancel))
                    {
                        // Reached when no preference in the list is active, so nothing has to be
                        // turned off first.
                        Models.PushNotificationsBLL.DeviceType deviceType;
                        // Server add, local save, topic and flag all depend on the platform name
                        // parsing into DeviceType. The icon change and the alert below run after
                        // any confirmed prompt.
                        if (Enum.TryParse(Device.RuntimePlatform, out deviceType))
                        {
                            // A fresh record is added here even if a None record for this
                            // campground exists, because this branch does not look one up.
                            await manager.AddNotificationPreferenceAsync(_campgroundId, deviceType, Models.PushNotificationsBLL.SubscriptionType.All);
                            // Saved locally only after the server add has finished.
                            await RenvedorApp.Current.Preferences.AddSubscribedCampgroundAsync(_campgroundId);
                            // Same topic handling as the switch branch: stored only when the
                            // server returns a non-empty string.
                            var topicString = await manager.GetTopicStringAsync(_campgroundId);
                            if (!string.IsNullOrEmpty(topicString))
                            {
                                await RenvedorApp.Current.Preferences.SubscribedCampgroundTopicId(topicString);
                            }
                            // Marks the page's campground as followed, so the next tap takes the
                            // unfollow branch.
                            _campground.IsSubscribed = true;
                            LogCampgroundSubscriptionChange(_campground.CampgroundID.ToString(), true);
                        }

                        // Flips the frame's icon to mirror the new follow state.
                        this.ChangeIconFamily(sender);

                        // Confirms the follow with a short alert that names the campground.
                        RenvedorApp.Current.MessageManager.ShortAlert(String.Format(AppResources.Campground_Subscribe_Alert, _campground.Name));
                    }
                }
            }
            catch (Exception)
            {
                // Marshalled to the main thread, because the await chain above may resume off it.
                MainThread.BeginInvokeOnMainThread(async () => await DisplayAlert(AppResources.Campground_Subscribe_Title, "There was an issue when trying to update your notification preferences.", "OK"));
            }
        }

        /// <summary>
        /// Opens a modal with the driving directions and map locator.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        void OnDirectionsTapped(object sender, EventArgs args)
        {

            // The modal opens when at least one of the two is set. Both being null or empty gives
            // an alert and an early return instead.
            if (string.IsNullOrEmpty(_campground.LocatorMap) && string.IsNullOrEmpty(_campground.DrivingDirections))
            {
                // The alert is queued to the main thread, and the method returns without waiting
                // for it.
                MainThread.BeginInvokeOnMainThread(async () => await DisplayAlert("Campground Directions", "This campground does not have driving directions registered.", "OK"));
                return;
            }


            try
            {
                // The campground object is passed along with its map and directions, so the modal
                // has the rest of the campground's data too.
                MainThread.BeginInvokeOnMainThread(async () => await Navigation.PushPopupAsync(new DirectionsModal(_campground.LocatorMap, _campground.DrivingDirections, _campground), true));

            }
            catch (Exception)
            {
                // Shows a generic alert on the main thread if opening the modal throws.
                MainThread.BeginInvokeOnMainThread(async () => await DisplayAlert("Campground Directions", "There was an issue when trying to get directions.", "OK"));

            }

        }

        /// <summary>
        /// Event fired when a top horizontal menu button is selected.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        void OnHorizontalMenuClicked(object sender, EventArgs args)
        {
            // The handler is only meant for Buttons; the hard cast throws for any other sender
            // type.
            Button buttonClicked = (Button)sender;
            // Disables the button so repeated taps cannot push the same page twice. Each page's
            // OnClosed handler below enables it again.
            MainThread.BeginInvokeOnMainThread(() => buttonClicked.IsEnabled = false);
            
            // Stays null when no page is to be pushed: for "map", or for a parameter that matches
            // no case.
            ContentPage nextPage = null;

            // CommandParameter is set on each menu button, and its string picks which page opens.
            switch (buttonClicked.CommandParameter.ToString())
            {
                // Shows the photo browser from the first image instead of pushing a page. The
                // button is enabled again at once, because no OnClosed event will follow.
                case "map":
                    // ImageBrowserBLL is only used when it has been set.
                    if (ImageBrowserBLL != null)
                        ImageBrowserBLL.ShowPhotoBrowser(0);
                    MainThread.BeginInvokeOnMainThread(() => buttonClicked.IsEnabled = true);
                    break;
                case "deals":
                    // ToList hands the page its own list, so later changes to the page's
                    // collection do not reach it.
                    DealsPage dealsPage = new DealsPage(_campgroundId, _hotDealViewModels.ToList());
                    // The button is enabled again when the deals page raises OnClosed.
                    dealsPage.OnClosed += (sender1, sender2) =>
                    {

                        MainThread.BeginInvokeOnMainThread(() => buttonClicked.IsEnabled = true);
                    };

                    // Pushed after the switch, once the button has been disabled.
                    nextPage = dealsPage;

                    break;
                // Like the other cases, the page gets only the campground id and loads its own
                // data.
                case "amenities":
                    // Built with the campground id only.
                    AmenitiesPage amenitiesPage = new AmenitiesPage(_campgroundId);
                    // Enables the button again when the amenities page closes.
                    amenitiesPage.OnClosed += (sender1, sender2) =>
                    {

                        MainThread.BeginInvokeOnMainThread(() => buttonClicked.IsEnabled = true);
                    };
                    nextPage = amenitiesPage;
                    break;
                case "recreation":
                    // Built with the campground id only.
                    RecreationPage recreationPage = new RecreationPage(_campgroundId);
                    // Enables the button again when the recreation page closes.
                    recreationPage.OnClosed += (sender1, sender2) =>
                    {

                        MainThread.BeginInvokeOnMainThread(() => buttonClicked.IsEnabled = true);
                    };
                    nextPage = recreationPage;
                    break;
                case "events":
                    // Built with the campground id only.
                    EventsPage eventsPage = new EventsPage(_campgroundId);
                    // Enables the button again when the events page closes.
                    eventsPage.OnClosed += (sender1, sender2) =>
                    {

                        MainThread.BeginInvokeOnMainThread(() => buttonClicked.IsEnabled = true);
                    };
                    nextPage = eventsPage;
                    break;
                case "photos":
                    // Built with the campground id only.
                    PhotosPage photosPage = new PhotosPage(_campgroundId);
                    // Enables the button again when the photos page closes.
                    photosPage.OnClosed += (sender1, sender2) =>
                    {

                        MainThread.BeginInvokeOnMainThread(() => buttonClicked.IsEnabled = true);
                    };
                    nextPage = photosPage;
                    break;
                case "local_events":
                    // Built with the campground id only.
                    LocalPage local = new LocalPage(_campgroundId);
                    // Enables the button again when the local page closes.
                    local.OnClosed += (sender1, sender2) =>
                    {

                        MainThread.BeginInvokeOnMainThread(() => buttonClicked.IsEnabled = true);
                    };
                    nextPage = local;
                    break;
                case "general_info":
                    // Built with the campground id only.
                    GeneralInformationPage giPage = new GeneralInformationPage(_campgroundId);
                    // Enables the button again when the general information page closes.
                    giPage.OnClosed += (sender1, sender2) =>
                    {

                        MainThread.BeginInvokeOnMainThread(() => buttonClicked.IsEnabled = true);
                    };
                    nextPage = giPage;
                    break;
                case "food_services":
                    // Unlike most cases, this page gets the whole campground object instead of its
                    // id.
                    FoodServicesPage foodServicesPage = new FoodServicesPage(_campground);
                    // Enables the button again when the food services page closes.
                    foodServicesPage.OnClosed += (sender1, sender2) =>
                    {

                        MainThread.BeginInvokeOnMainThread(() => buttonClicked.IsEnabled = true);
                    };
                    nextPage = foodServicesPage;
                    break;
                case "groups":
                    // Gets the group view model already held by the page.
                    GroupsPage groupsPage = new GroupsPage(_campgroundGroupViewModel);
                    // Enables the button again when the groups page closes.
                    groupsPage.OnClosed += (sender1, sender2) =>
                    {

                        MainThread.BeginInvokeOnMainThread(() => buttonClicked.IsEnabled = true);
                    };
                    nextPage = groupsPage;
                    break;
                case "extended_stays":
                    // Gets the extended-stay view model already held by the page.
                    ExtendedStaysPage extendedStayPage = new ExtendedStaysPage(_extendedStayViewModel);
                    // Enables the button again when the extended-stays page closes.
                    extendedStayPage.OnClosed += (sender1, sender2) =>
                    {

                        MainThread.BeginInvokeOnMainThread(() => buttonClicked.IsEnabled = true);
                    };
                    nextPage = extendedStayPage;
                    break;
                case "blog":
                    // Gets a copied list of the page's blog post view models.
                    BlogPage blogPage = new BlogPage(_blogPostsViewModels.ToList());
                    // Enables the button again when the blog page closes.
                    blogPage.OnClosed += (sender1, sender2) =>
                    {

                        MainThread.BeginInvokeOnMainThread(() => buttonClicked.IsEnabled = true);
                    };
                    nextPage = blogPage;
                    break;
            }

            // Navigation is queued to the main thread. ConfigureAwait(false) only affects where
            // the lambda resumes after the push, and nothing runs after it.
            if (nextPage != null)
                MainThread.BeginInvokeOnMainThread(async () => await Navigation.PushAsync(nextPage).ConfigureAwait(false));

        }


        /// <summary>
        /// Opens the amenities page directly, with no button disabling or OnClosed handling.
        /// </summary>
        void OnAmenitiesButtonClicked(object sender, EventArgs args)
        {
            MainThread.BeginInvokeOnMainThread(async () => await Navigation.PushAsync(new AmenitiesPage(_campgroundId)).ConfigureAwait(false));
        }

        /// <summary>
        /// Opens the recreation page directly, with no button disabling or OnClosed handling.
        /// </summary>
        void OnRecreationButtonClicked(object sender, EventArgs args)
        {
            MainThread.BeginInvokeOnMainThread(async () => await Navigation.PushAsync(new RecreationPage(_campgroundId)).ConfigureAwait(false));
        }

        /// <summary>
        /// Same action as the menu's "map" case, without touching any button state.
        /// </summary>
        void OnSiteMapButtonClicked(object sender, EventArgs args)
        {
            if (ImageBrowserBLL != null)
                ImageBrowserBLL.ShowPhotoBrowser(0);
        }

        /// <summary>
        /// The page's loaded reviews are handed to the tabbed page as they are.
        /// </summary>
        void OnReviewsButtonClicked(object sender, EventArgs args)
        {
            MainThread.BeginInvokeOnMainThread(async () => await Navigation.PushAsync(new ReviewsTabbedPage(_reviews)).ConfigureAwait(false));
        }

        void OnHotDealButtonClicked(object sender, EventArgs args)
        {
            // The tapped label's BindingContext is expected to be the deal it displays.
            Label label = (Label)sender;
            // A null context gives a null deal, so nothing opens.
            HotDealViewModel deal = (HotDealViewModel)label?.BindingContext;

            if (deal != null)
            {
                // The detail page receives the same view model the label is bound to.
                MainThread.BeginInvokeOnMainThread(async () => await Navigation.PushAsync(new DealsDetailPage(deal)));

            }
        }

        /// <summary>
        /// Same behaviour as the hot-deal label handler, for taps on the surrounding frame.
        /// </summary>
        void OnHotDealFrameTapped(object sender, EventArgs args)
        {
            Frame frame = (Frame)sender;
            // A null context gives a null deal, so nothing opens.
            HotDealViewModel deal = (HotDealViewModel)frame?.BindingContext;

            if (deal != null)
            {
                // The detail page receives the same view model the frame is bound to.
                MainThread.BeginInvokeOnMainThread(async () => await Navigation.PushAsync(new DealsDetailPage(deal)));

            }
        }

        /// <summary>
        /// Does nothing until the campground has been loaded.
        /// </summary>
        void Share_Clicked(object sender, System.EventArgs e)
        {
            if (_campground == null)
                return;
            // Shares a link built from the base URL and the alias, e.g. alias "lake-view" gives
            // "<BaseImageUrl>/campgrounds/lake-view/".
            MainThread.BeginInvokeOnMainThread(async () => await Share.RequestAsync(new ShareTextRequest
            {
                Uri = string.Format("{0}/campgrounds/{1}/", AppSettings.BaseImageUrl, _campground.Alias)
            }));

        }

        /// <summary>
        /// Opens the map page for this campground id.
        /// </summary>
        void MapSnapshot_Tapped(object sender, EventArgs e)
        {
            MainThread.BeginInvokeOnMainThread(async () => await Navigation.PushAsync(new MapPage(_campgroundId)));
        }

        /// <summary>
        /// Builds the short amenity list in a fixed order, adding only the amenities that are
        /// present. An empty list comes back when none are.
        /// </summary>
        List<AmenityViewModel> GetCommonAmenities()
        {
            // Order of the checks below is the display order.
            List<AmenityViewModel> amenityViewModels = new List<AmenityViewModel>();

            // Each amenity is included when Convert.ToBoolean of its field is true, which for a
            // numeric field means nonzero.
            if (Convert.ToBoolean(_campground.CampgroundAmenities.MaxAmp))
                amenityViewModels.Add(AmenityViewModelFactory.Construct("Max Amp", _campground.CampgroundAmenities.MaxAmp.ToString(), "icon_maxamp"));

            // The value is shown with a foot mark, e.g. a MaxLength of 40 gives "40'".
            if (Convert.ToBoolean(_campground.CampgroundAmenities.MaxLength))
                amenityViewModels.Add(AmenityViewModelFactory.Construct("Max Length", _campground.CampgroundAmenities.MaxLength.ToString() + "'", "icon_maxlength"));

            // "($)" is appended only when the value equals AMENITY_CHARGE. Otherwise the label
            // keeps a trailing space, e.g. "Wi-Fi ".
            if (Convert.ToBoolean(_campground.CampgroundAmenities.WirelessInternet))
                amenityViewModels.Add(AmenityViewModelFactory.Construct($"Wi-Fi {(_campground.CampgroundAmenities.WirelessInternet == Amenities.AMENITY_CHARGE ? "($)" : "")}", null, "icon_wirelessinternet"));

            if (Convert.ToBoolean(_campground.CampgroundAmenities.CableTv))
                amenityViewModels.Add(AmenityViewModelFactory.Construct($"Cable TV {(_campground.CampgroundAmenities.CableTv == Amenities.AMENITY_CHARGE ? "($)" : "")}", null, "icon_cabletv"));

            // Open all year gives "(Open Year-Round)". Otherwise the open and close dates are
            // shown as month/day, e.g. "Pool (5/1 - 9/30)".
            if (Convert.ToBoolean(_campground.CampgroundAmenities.Pool))
                amenityViewModels.Add(AmenityViewModelFactory.Construct($"Pool {(_campground.CampgroundAmenities.PoolOpenAllYear ? "(Open Year-Round)" : $"({_campground.CampgroundAmenities.PoolOpenDate.ToString("M/d")} - {_campground.CampgroundAmenities.PoolCloseDate.ToString("M/d")})")}", null, "icon_pool"));

            if (Convert.ToBoolean(_campground.CampgroundAmenities.HotTubSauna))
                amenityViewModels.Add(AmenityViewModelFactory.Construct($"Hot Tub / Sauna {(_campground.CampgroundAmenities.HotTubSauna == Amenities.AMENITY_CHARGE ? "($)" : "")}", null, "icon_hottubsauna"));

            if (Convert.ToBoolean(_campground.CampgroundAmenities.SnackbarFood))
                amenityViewModels.Add(AmenityViewModelFactory.Construct($"Snack Bar {(_campground.CampgroundAmenities.SnackbarFood == Amenities.AMENITY_CHARGE ? "($)" : "")}", null, "icon_snackbar"));

            if (Convert.ToBoolean(_campground.CampgroundAmenities.LpGas))
                amenityViewModels.Add(AmenityViewModelFactory.Construct($"Propane {(_campground.CampgroundAmenities.LpGas == Amenities.AMENITY_CHARGE ? "($)" : "")}", null, "icon_lpgas"));

            // Shown with no charge marker, whatever the value.
            if (Convert.ToBoolean(_campground.CampgroundAmenities.KampingKitchen))
                amenityViewModels.Add(AmenityViewModelFactory.Construct("Kamping Kitchen", null, "icon_kitchen"));

            if (Convert.ToBoolean(_campground.CampgroundAmenities.Fishing))
                amenityViewModels.Add(AmenityViewModelFactory.Construct($"Fishing {(_campground.CampgroundAmenities.Fishing == Amenities.AMENITY_CHARGE ? "($)" : "")}", null, "icon_fishing"));

            if (Convert.ToBoolean(_campground.CampgroundAmenities.MiniGolf))
                amenityViewModels.Add(AmenityViewModelFactory.Construct($"Mini Golf {(_campground.CampgroundAmenities.MiniGolf == Amenities.AMENITY_CHARGE ? "($)" : "")}", null, "icon_minigolf"));

            if (Convert.ToBoolean(_campground.CampgroundAmenities.Firewood))
                amenityViewModels.Add(AmenityViewModelFactory.Construct($"Firewood {(_campground.CampgroundAmenities.Firewood == Amenities.AMENITY_CHARGE ? "($)" : "")}", null, "icon_firewood"));

            // Shown with no charge marker, whatever the value.
            if (Convert.ToBoolean(_campground.CampgroundAmenities.Pavilion))
                amenityViewModels.Add(AmenityViewModelFactory.Construct("Pavilion", null, "icon_pavilion"));

            if (Convert.ToBoolean(_campground.CampgroundAmenities.BicycleRentals))
                amenityViewModels.Add(AmenityViewModelFactory.Construct($"Bike Rentals {(_campground.CampgroundAmenities.BicycleRentals == Amenities.AMENITY_CHARGE ? "($)" : "")}", null, "icon_bicyclerentals"));

            if (Convert.ToBoolean(_campground.CampgroundAmenities.ToursShuttle))
                amenityViewModels.Add(AmenityViewModelFactory.Construct($"Tour Shuttle {(_campground.CampgroundAmenities.ToursShuttle == Amenities.AMENITY_CHARGE ? "($)" : "")}", null, "icon_shuttle"));

            // Shown with no charge marker, whatever the value.
            if (Convert.ToBoolean(_campground.CampgroundAmenities.DogPark))
                amenityViewModels.Add(AmenityViewModelFactory.Construct("KampK9®", null, "icon_dogpark"));

            // The caller receives a new list on each call.
            return amenityViewModels;
        }

        /// <summary>
        /// Switches a follow icon between the regular and solid font families. It only acts when
        /// the sender is a Frame whose content is a StackLayout with a Label as its first child;
        /// otherwise nothing happens.
        /// </summary>
        private void ChangeIconFamily(object sender, bool forceFavorite = false)
        {
            if (sender is Frame frame)
            {
                // Checking the child count before indexing avoids an out-of-range error on an
                // empty stack.
                if (frame.Content is StackLayout stack && stack.Children.Count > 0 && stack.Children[0] is Label icon)
                {
                    // Regular always becomes solid. Solid becomes regular only when forceFavorite
                    // is false, so e.g. a true forceFavorite leaves a solid icon as it is.
                    if (icon.FontFamily == "FontAwesomeRegular")
                        MainThread.BeginInvokeOnMainThread(() => { icon.FontFamily = "FontAwesomeSolid"; });
                    else if (!forceFavorite)
                        MainThread.BeginInvokeOnMainThread(() => { icon.FontFamily = "FontAwesomeRegular"; });
                }
            }
        }

        /// <summary>
        /// Chooses the header logo file from the campground's segmentation. Any value without its
        /// own case gets the default logo.
        /// </summary>
        private async Task BindCampgroundHeaderLogoAsync()
        {
            // The switch runs on a pool thread, so each image change is marshalled back to the
            // main thread. The await ends once the change is queued, not once the image is shown.
            await Task.Run(() =>
            {
                // _campground must be set before this runs.
                switch (_campground.Segmentation)
                {
                    case Models.Campground.SegmentationTypes.Holiday:
                        MainThread.BeginInvokeOnMainThread(() => imgBrandSegment.Source = ImageSource.FromFile("renvedor_logo_holiday.png"));
                        break;

                    case Models.Campground.SegmentationTypes.Journey:
                        MainThread.BeginInvokeOnMainThread(() => imgBrandSegment.Source = ImageSource.FromFile("renvedor_logo_journey.png"));
                        break;

                    case Models.Campground.SegmentationTypes.Resort:
                        MainThread.BeginInvokeOnMainThread(() => imgBrandSegment.Source = ImageSource.FromFile("renvedor_logo_resort.png"));
                        break;

                    // Covers every segmentation other than the three listed above.
                    default:
                        MainThread.BeginInvokeOnMainThread(() => imgBrandSegment.Source = ImageSource.FromFile("renvedor_logo.png"));
                        break;
                }
            });
        }
    }
}
