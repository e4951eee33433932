/*
 * Shows the home screen's prompt cards (push notifications, reward-card renewal, location, content
 * update and app review), each with an Allow and a Not Now button. RefreshHomePrompts loads the
 * prompts through PreferencesBLL and refills the bound collection on the main thread. Allow runs
 * the prompt's action, and Not Now mostly stores a last-shown date. Both handlers then remove the
 * card and recompute the list's height from fixed per-type sizes. GetPromptItems caches the device
 * and content profiles, and the renewal branch later reuses them to look up the user.
 */
using Renvedor.MobileApplicationV3.Models;
using Renvedor.MobileApplicationV3.Models.Objects.Preferences;
using Renvedor.MobileApplicationV3.Views.Prompts;
using Rg.Plugins.Popup.Extensions;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static Renvedor.MobileApplicationV3.Models.ContentProfile;

namespace Renvedor.MobileApplicationV3.Views.ContentViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HomePrompts : ContentView
    {
        /// <summary>
        /// Page opened by the renewal prompt when no primary card ID is stored.
        /// </summary>
        private Uri _vkrUri = new Uri("https://rewards.example/value-kard-rewards/");
        /// <summary>
        /// Format string for the renewal deep link: {0} takes the user's current rewards account ID
        /// and {1} takes that account's postal code.
        /// </summary>
        private string _vkrDeepLinkBase = "https://rewards.example/value-kard-rewards/purchase-step-2/?vkrNumber={0}&postalCode={1}";

        /// <summary>
        /// Assigned from the LocationNearbyLatLong preference, and only when Allow on the location
        /// prompt finds the permission already granted.
        /// </summary>
        private Helpers.Position _defaultPosition;

        /// <summary>
        /// Bound once as the CollectionView's ItemsSource. RefreshHomePrompts refills it, each
        /// button handler removes one item, and SetCollectionViewHeight sums over it.
        /// </summary>
        public ObservableCollection<PromptItem> _displayItemsList;
        /// <summary>
        /// Cached by GetPromptItems. The renewal branch of BtnAllow_Clicked passes it, with
        /// _contentProfile, to GetUser.
        /// </summary>
        private Models.DeviceProfile _deviceProfile;
        private Models.ContentProfile _contentProfile;

        public HomePrompts()
        {
            // Must run first, because DisplayPromptsCollectionView is the XAML-named element that
            // InitializeComponent creates.
            InitializeComponent();

            DependencyService.Get<ILoadingPageService>().InitLoadingPage(new Views.Shared.LoadingIndicators.LoadingIndicatorPage());

            _displayItemsList = new ObservableCollection<PromptItem>();

            // Because the same ObservableCollection instance stays bound, the later Clear, Add and
            // Remove calls update the view without resetting ItemsSource.
            DisplayPromptsCollectionView.ItemsSource = _displayItemsList;
        }

        /// <summary>
        /// The prompts are fetched first and the collection is changed only on the main thread.
        /// BeginInvokeOnMainThread does not wait, so the returned Task can finish before the list
        /// is refilled.
        /// </summary>
        public async Task RefreshHomePrompts()
        {
            List<PromptItem> promptItems = await GetPromptItems();

            MainThread.BeginInvokeOnMainThread(async () =>
            {
                this._displayItemsList.Clear();

                foreach (PromptItem item in promptItems)
                    this._displayItemsList.Add(item);

                // Runs after every item is added, so the height covers the whole new list.
                await SetCollectionViewHeight();
            });
        }

        /// <summary>
        /// Re-reads both profiles from the app and stores them in the fields. It then asks a
        /// PreferencesBLL built on the content profile for the prompts that apply to the device
        /// profile.
        /// </summary>
        private async Task<List<PromptItem>> GetPromptItems()
        {
            _deviceProfile = RenvedorApp.Current.GetDeviceProfile();
            _contentProfile = RenvedorApp.Current.GetContentProfile();

            PreferencesBLL preferencesBLL = new Models.PreferencesBLL(_contentProfile);
            List<PromptItem> generalAlertsPrompts = await preferencesBLL.GetHomePromptsItems(_deviceProfile);

            return generalAlertsPrompts;
        }

        /// <summary>
        /// Each row's button has that row's PromptItem as its BindingContext, and its Id selects
        /// the action below. The card is removed only after the chosen branch's awaited work
        /// finishes.
        /// </summary>
        private async void BtnAllow_Clicked(object sender, EventArgs e)
        {
            Button btn = sender as Button;
            Models.User user;

            if (btn != null)
            {
                var PromptItem = btn.BindingContext as PromptItem;

                if (PromptItem != null)
                {
                    if (PromptItem.Id == PromptType.PushNotifications)
                    {
                        // On iOS the existing registration is dropped first, so the
                        // RegisterForPushNotifications call below starts unregistered.
                        if (DeviceInfo.Platform == DevicePlatform.iOS)
                            Plugin.FirebasePushNotification.CrossFirebasePushNotification.Current.UnregisterForPushNotifications();

                        // Both the local and national push preferences are saved as on before
                        // registration and the topic subscription.
                        await RenvedorApp.Current.Preferences.ReceivePushNotifications(true);
                        await RenvedorApp.Current.Preferences.ReceiveNationalPushNotifications(true);

                        Plugin.FirebasePushNotification.CrossFirebasePushNotification.Current.RegisterForPushNotifications();

                        // Subscribes to the national topic whose name comes from
                        // NotificationHelper.
                        Plugin.FirebasePushNotification.CrossFirebasePushNotification.Current.Subscribe(Helpers.NotificationHelper.GetNationalNotificationTopic);
                    }
                    else if (PromptItem.Id == PromptType.VkrRenewal)
                    {
                        await RenvedorApp.Current.Preferences.DateLastShownRenewVKRPrompt(DateTime.Now);

                        // A stored primary card ID selects the deep link built from the user's
                        // account; otherwise the generic rewards page opens.
                        if (!String.IsNullOrWhiteSpace(await RenvedorApp.Current.Preferences.PrimaryVkrCardID()))
                        {
                            user = await RenvedorApp.Current.GetUser(_deviceProfile, _contentProfile);

                            // For account ID A1 and postal code 12345, the query becomes
                            // vkrNumber=A1&postalCode=12345.
                            string vkrDeepLink = String.Format(
                                _vkrDeepLinkBase,
                                user.CurrentRewardsAccountID,
                                user.CurrentRewardsAccount.PrimaryInformation.PostalCode);

                            Uri vkrDeepLinkUri = new Uri(vkrDeepLink);

                            // The browser is opened on the main thread. The handler continues
                            // without waiting for it.
                            MainThread.BeginInvokeOnMainThread(async () =>
                                await Browser.OpenAsync(vkrDeepLinkUri, BrowserLaunchMode.SystemPreferred));
                        }
                        else
                        {
                            MainThread.BeginInvokeOnMainThread(async () =>
                                await Browser.OpenAsync(_vkrUri, BrowserLaunchMode.SystemPreferred));
                        }

                        await RenvedorApp.Current.Preferences.DateLastShownRenewVKRPrompt(DateTime.Now);
                    }
                    else if (PromptItem.Id == PromptType.Location)
                    {
                        // The last-shown date is written inside this try. If the request or check
                        // throws, the date stays unset, so a first-time user gets the system
                        // permission request again on the next Allow.
                        try
                        {
                            // DateTime.MinValue is treated as the prompt never having been shown.
                            if (await RenvedorApp.Current.Preferences.DateLastShownGPSTrackingPrompt() == DateTime.MinValue)
                            {
                                //This dialog box should only show up ONCE.  After this - they will only see the settings screen where they can
                                //toggle this as needed.
                                PermissionStatus results = await Permissions.RequestAsync<Permissions.LocationWhenInUse>();
                            }
                            else
                            {
                                //if the user has cancelled this prompt before - we will want to check to see if they are updating their preferences
                                PermissionStatus locationStatus = await Permissions.CheckStatusAsync<Permissions.LocationWhenInUse>();

                                // Only Granted and Denied get a response here. Any other status
                                // just falls through to the date update.
                                if (locationStatus == PermissionStatus.Granted)
                                {
                                    // Fresh profiles are read here rather than the cached fields.
                                    DeviceProfile deviceProfile = RenvedorApp.Current.GetDeviceProfile();
                                    ContentProfile contentProfile = RenvedorApp.Current.GetContentProfile();

                                    //After this prompt is shown, attempt to update location per user preferences
                                    await RenvedorApp.Current.AttemptToUpdateLocationAsync(
                                        deviceProfile,
                                        contentProfile,
                                        true);

                                    _defaultPosition = await RenvedorApp.Current.Preferences.LocationNearbyLatLong();
                                }
                                else if (locationStatus == PermissionStatus.Denied)
                                {
                                    //If they are denied, let them know that it is denied and to check their settings
                                    MainThread.BeginInvokeOnMainThread(async () =>
                                        await Application.Current.MainPage.DisplayAlert(
                                            "Sorry,",
                                            "It looks like the RENVEDOR App does not have access to your location at this time. To enable location services for this app, please go into your settings and turn on location services.",
                                            "OK"));
                                }
                            }

                            //And always be sure to update the last time this prompt was shown - the user has now interacted with it
                            await RenvedorApp.Current.Preferences.DateLastShownGPSTrackingPrompt(DateTime.Now);
                        }
                        catch (FeatureNotSupportedException)
                        {
                            // Handle not supported on device exception
                            MainThread.BeginInvokeOnMainThread(() =>
                                RenvedorApp.Current.MessageManager.ShortAlert("Sorry, it looks like your device does not support this feature."));
                        }
                        catch (FeatureNotEnabledException)
                        {
                            // Handle not enabled on device exception
                            MainThread.BeginInvokeOnMainThread(() =>
                                RenvedorApp.Current.MessageManager.ShortAlert("Sorry, it looks like this feature is turned off on your device.  Please enable location sharing."));
                        }
                        catch (PermissionException)
                        {
                            // Handle permission exception
                            MainThread.BeginInvokeOnMainThread(() =>
                                RenvedorApp.Current.MessageManager.ShortAlert("Sorry, it looks like the RENVEDOR App does not have access to your location at this time."));
                        }
                        catch (Exception)
                        {
                            // Unable to get location
                            MainThread.BeginInvokeOnMainThread(() =>
                                RenvedorApp.Current.MessageManager.ShortAlert("Sorry, we were unable to retrieve your location at this time."));
                        }
                    }
                    else if (PromptItem.Id == PromptType.UpdateContent)
                    {
                        // If there is no connection, the early return skips the removal at the
                        // end, so the card stays visible.
                        DeviceProfile deviceProfile = RenvedorApp.Current.GetDeviceProfile();
                        ContentProfile contentProfile = RenvedorApp.Current.GetContentProfile();

                        if (!deviceProfile.HasConnection)
                        {
                            RenvedorApp.Current.MessageManager.ShortAlert("Sorry, an internet connection is required.");

                            return;
                        }

                        // The whole update runs on a worker thread, which is why the indicator's
                        // visibility is changed through BeginInvokeOnMainThread.
                        await Task.Run(async () =>
                        {
                            ContentBLL ContentBLL = new ContentBLL(deviceProfile, contentProfile);
                            NotificationsBLL notificationBLL = new NotificationsBLL(deviceProfile, contentProfile);

                            try
                            {
                                // A null or zero server revision gives the can-not-update alert,
                                // and an equal one reports up to date. Only a higher one updates:
                                // local 12 with server 15 updates, while local 12 with server 10
                                // matches no branch and shows nothing.
                                long? currentRevision = await ContentBLL.GetCurrentRevision();

                                if (currentRevision.HasValue)
                                {
                                    if (currentRevision != 0)
                                    {
                                        if (contentProfile.Revision == currentRevision)
                                        {
                                            RenvedorApp.Current.MessageManager.ShortAlert("Content is up to date!");
                                        }
                                        else if (currentRevision > contentProfile.Revision)
                                        {
                                            MainThread.BeginInvokeOnMainThread(() =>
                                            {
                                                UpdatingContentIndicator.IsVisible = true;
                                            });

                                            // The update is built from the same device and content
                                            // profiles read before the Task.Run started.
                                            ContentUpdaterFactory ContentUpdaterFactory = new ContentUpdaterFactory(deviceProfile, contentProfile);

                                            ContentUpdateResults updateResults = await ContentBLL.UpdateContent(ContentUpdaterFactory, true);

                                            // Notifications are rebuilt only when the content
                                            // changed and at least one campground appears in the
                                            // results.
                                            if (updateResults != null && updateResults.ContentUpdated && updateResults.CampgroundsUpdated != null && updateResults.CampgroundsUpdated.Count > 0)
                                            {
                                                NotificationUpdaterFactory notificationUpdaterFactory = new NotificationUpdaterFactory(contentProfile, deviceProfile, updateResults);

                                                await notificationBLL.UpdateNotificationsAsync(notificationUpdaterFactory);
                                            }

                                            //We will want to get whatever the latest data is for the local device at this point rather than trying to mock it on the fly.
                                            contentProfile = RenvedorApp.Current.GetContentProfile();
                                            // Writes the re-read profile to preferences. The
                                            // _contentProfile field is left as it was.
                                            RenvedorApp.Current.Preferences.UpdateContentProfile(contentProfile);

                                            MainThread.BeginInvokeOnMainThread(() =>
                                            {
                                                UpdatingContentIndicator.IsVisible = false;
                                            });

                                            // A non-empty ErrorMessage gives the error alert, even
                                            // though the update ran and the indicator is already
                                            // hidden.
                                            if (!String.IsNullOrEmpty(updateResults?.ErrorMessage))
                                            {
                                                RenvedorApp.Current.MessageManager.ShortAlert("Sorry, there was an error while trying to update the data.");
                                            }
                                            else
                                            {
                                                RenvedorApp.Current.MessageManager.ShortAlert("Content has been updated!");
                                            }
                                        }
                                    }
                                    else
                                    {
                                        RenvedorApp.Current.MessageManager.ShortAlert("Sorry, content can not be updated at this time.");
                                    }
                                }
                                else
                                {
                                    RenvedorApp.Current.MessageManager.ShortAlert("Sorry, content can not be updated at this time.");
                                }
                            }
                            catch (Exception)
                            {
                                // Hides the indicator in case the exception happened while it was
                                // showing.
                                MainThread.BeginInvokeOnMainThread(() =>
                                {
                                    UpdatingContentIndicator.IsVisible = false;
                                });

                                RenvedorApp.Current.MessageManager.ShortAlert("Sorry, there was an error while trying to update the data.");
                            }
                        });
                    }
                    else if (PromptItem.Id == PromptType.AppReview)
                    {
                        // Allow on the review card opens the store-review variant of the popup.
                        await ShowAppReviewPopUp(AppReviewPopUp.AppReviewType.Review);
                    }

                    // Removes by Id rather than by instance. If no item matches, SingleOrDefault
                    // gives null and Remove returns false. If two items share the Id,
                    // SingleOrDefault throws.
                    _displayItemsList.Remove(_displayItemsList.SingleOrDefault(i => i.Id == PromptItem.Id));

                    MainThread.BeginInvokeOnMainThread(async () =>
                    {
                        await SetCollectionViewHeight();
                    });
                }
            }
        }

        /// <summary>
        /// Not Now mostly records when each prompt was dismissed. For push notifications it also
        /// unregisters, and for app review it opens the feedback popup instead. The card is then
        /// removed just as in BtnAllow_Clicked.
        /// </summary>
        private async void Btn_NotNow_Clicked(object sender, EventArgs e)
        {
            Button btn = sender as Button;

            if (btn != null)
            {
                var dpiDialogPromptItem = btn.BindingContext as PromptItem;

                if (dpiDialogPromptItem != null)
                {
                    if (dpiDialogPromptItem.Id == PromptType.PushNotifications)
                    {
                        await RenvedorApp.Current.Preferences.DateLastShownPushNotificationPrompt(DateTime.Now);
                        Plugin.FirebasePushNotification.CrossFirebasePushNotification.Current.UnregisterForPushNotifications();
                    }
                    else if (dpiDialogPromptItem.Id == PromptType.VkrRenewal)
                    {
                        await RenvedorApp.Current.Preferences.DateLastShownRenewVKRPrompt(DateTime.Now);
                    }
                    else if (dpiDialogPromptItem.Id == PromptType.Location)
                    {
                        await RenvedorApp.Current.Preferences.DateLastShownGPSTrackingPrompt(DateTime.Now);
                    }
                    else if (dpiDialogPromptItem.Id == PromptType.UpdateContent)
                    {
                        await RenvedorApp.Current.Preferences.DateLastShownContentUpdatePrompt(DateTime.Now);
                    }
                    else if (dpiDialogPromptItem.Id == PromptType.AppReview)
                    {
                        await ShowAppReviewPopUp(AppReviewPopUp.AppReviewType.AppFeedback);
                    }

                    _displayItemsList.Remove(_displayItemsList.SingleOrDefault(i => i.Id == dpiDialogPromptItem.Id));

                    MainThread.BeginInvokeOnMainThread(async () =>
                    {
                        await SetCollectionViewHeight();
                    });
                }
            }
        }

        // The review prompt's answer: the store review for Yes, the app feedback for No.
        private async Task ShowAppReviewPopUp(AppReviewPopUp.AppReviewType reviewType)
        {
            // The review date is saved for both popup types before the popup is pushed on the main
            // thread through the popup plugin's navigation extension.
            await RenvedorApp.Current.Preferences.DateLastShownAppReviewPrompt(DateTime.Now);

            MainThread.BeginInvokeOnMainThread(async () =>
                await Navigation.PushPopupAsync(new AppReviewPopUp(reviewType)));
        }

        /// <summary>
        /// HORRIBLE CODE, but we need it because the CV does not allow for autosizing to the height of all of the items.
        /// This allows us to size it manually.
        /// If you are going to make any changes to the contents, you need to be sure to update this method.
        /// </summary>
        private async Task SetCollectionViewHeight()
        {
            // Sums a fixed height per item. Location, push and app review cards give 133 + 130 +
            // 163 = 426.
            int heightRequest = 0;

            foreach (PromptItem p in _displayItemsList)
            {
                if (p.Id == PromptType.Location)
                {
                    heightRequest = heightRequest + 133;
                }
                else if (p.Id == PromptType.PushNotifications)
                {
                    heightRequest = heightRequest + 130;
                }
                else if (p.Id == PromptType.UpdateContent)
                {
                    heightRequest = heightRequest + 180;
                }
                else if (p.Id == PromptType.VkrRenewal)
                {
                    // Read once for each renewal card. Without a stored card ID that card adds 0.
                    var vkrId = await RenvedorApp.Current.Preferences.PrimaryVkrCardID();

                    if (!String.IsNullOrWhiteSpace(vkrId))
                    {
                        heightRequest = heightRequest + 163;
                    }
                }
                else if (p.Id == PromptType.AppReview)
                {
                    heightRequest = heightRequest + 163;
                }
                else
                {
                    // An unrecognised Id stops the method before the assignment, so HeightRequest
                    // keeps its previous value.
                    return;
                }
            }

            // Set explicitly because the total is the only thing that sizes the CollectionView to
            // its cards.
            DisplayPromptsCollectionView.HeightRequest = heightRequest;
        }
    }
}
