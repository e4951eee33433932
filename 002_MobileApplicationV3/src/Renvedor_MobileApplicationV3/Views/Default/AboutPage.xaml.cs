/*
 * Shows an about screen with the app version plus the revision and last-updated date of the local
 * content, and opens the terms, privacy and device info pages. The update button first checks for
 * a connection. It then asks the server for its current content revision on a background task.
 * Only a newer revision triggers a content download and, for changed campgrounds, a notification
 * refresh. Once the background work ends, the main thread restores the button and redraws the data
 * label from the content profile held in the handler.
 */
using Renvedor.MobileApplicationV3.Helpers;
using Renvedor.MobileApplicationV3.Models;
using System;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Renvedor.MobileApplicationV3.Views.Default
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AboutPage : ContentPage
    {     
        public AboutPage()
        {
            InitializeComponent();
            ContentProfile _CP = RenvedorApp.Current.GetContentProfile();

            // Label text is set through the main thread so the formatted spans are applied on the
            // UI thread.
            MainThread.BeginInvokeOnMainThread(() =>
            {
                AppVersionLabel.FormattedText = new FormattedString { Spans = { new Span { Text = "App Version", FontAttributes = FontAttributes.Bold }, new Span { Text = Environment.NewLine }, new Span { Text = Convert.ToString(AppInfo.VersionString) } } };
                CampgroundDataInfo.FormattedText = GetFormattedCampgroundDataInfo(_CP);
            });
        }


        protected override async void OnAppearing()
        {
            // For this page the event name is "default_AboutPage".
            string pageTitle = "default_" + GetType().Name;
            // ConfigureAwait(false) lets the analytics call continue off the UI thread; a null
            // user id is sent as an empty string.
            string uid = await RenvedorApp.Current.Preferences.LoggedInUserID().ConfigureAwait(false);
            AnalyticsHelper.AddPageLoadEvent(pageTitle, null, uid ?? "");
        }

        private FormattedString GetFormattedCampgroundDataInfo(ContentProfile contentProfile)
        {
            // A profile with Revision 42 renders as a bold "Rev. " then "42", then a bold "Last
            // Updated: " and the date in the current culture's short format, each on its own line.
            return new FormattedString { Spans = { new Span { Text = "Rev. ", FontAttributes = FontAttributes.Bold }, new Span { Text = Convert.ToString(contentProfile.Revision) }, new Span { Text = Environment.NewLine }, new Span { Text = "Last Updated: ", FontAttributes = FontAttributes.Bold }, new Span { Text = contentProfile.DateLastUpdated.ToShortDateString() }, new Span { Text = Environment.NewLine } } };
        }

        private void OnTermsButtonClicked(object sender, EventArgs e)
        {
            MainThread.BeginInvokeOnMainThread(async () =>
            {
                await Navigation.PushAsync(new AboutTermsPage());
            });
        }
        private void OnPrivacyButtonClicked(object sender, EventArgs e)
        {
            MainThread.BeginInvokeOnMainThread(async () =>
            {
                await Navigation.PushAsync(new AboutPrivacyPage());
            });
        }

        private void OnDeviceInfoButtonClicked(object sender, EventArgs e)
        {
            MainThread.BeginInvokeOnMainThread(async () =>
            {
                await Navigation.PushAsync(new Views.Admin.DeviceInfoPage());
            });
        }

        private async void UpdateDataButton_Clicked(object sender, EventArgs e)
        {
            // Disabled straight away so repeated taps cannot start a second update while the
            // connection is checked.
            UpdateDataButton.IsEnabled = false;

            var deviceProfile = RenvedorApp.Current.GetDeviceProfile();
            var contentProfile = RenvedorApp.Current.GetContentProfile();
            // Without a connection the button is re-enabled and stays visible, and no background
            // work starts.
            if (!deviceProfile.HasConnection)
            {
                RenvedorApp.Current.MessageManager.ShortAlert("Sorry, an internet connection is required.");
                UpdateDataButton.IsEnabled = true;
                return;
            }

            UpdateDataButton.IsVisible = false;
            DownloadingIndicator.IsVisible = true;
            // Network and storage work runs on the thread pool, so the UI is only touched again
            // through the main-thread callback in finally.
            await Task.Run(async () =>
            {
                try
                {
                    ContentBLL cBLL = new ContentBLL(deviceProfile, contentProfile);
                    NotificationsBLL nBLL = new NotificationsBLL(deviceProfile, contentProfile);

                    ContentUpdateResults updated = null;
                    var currentRevision = await cBLL.GetCurrentRevision();
                    // A revision of 0 is treated as no usable answer and ends silently; finally
                    // still restores the button.
                    if (currentRevision == 0)
                        return;

                    else if (contentProfile.Revision == currentRevision)
                    {
                        RenvedorApp.Current.MessageManager.ShortAlert("Content is up to date!");
                        return;
                    }

                    else if (currentRevision > contentProfile.Revision)
                    {
                        updated = await cBLL.UpdateContent(new ContentUpdaterFactory(deviceProfile, contentProfile), true);
                        // Notifications are refreshed only when content changed and at least one
                        // campground was reported as updated.
                        if (updated != null && updated.ContentUpdated && updated.CampgroundsUpdated != null && updated.CampgroundsUpdated.Count > 0)
                            await nBLL.UpdateNotificationsAsync(new NotificationUpdaterFactory(contentProfile, deviceProfile, updated)).ConfigureAwait(false);
                    }

                    else
                        return;

                    // The profile is read again because the update may have changed it; this copy
                    // is saved to preferences and later shown in the label.
                    contentProfile = RenvedorApp.Current.GetContentProfile();
                    RenvedorApp.Current.Preferences.UpdateContentProfile(contentProfile);
                    // A null result has no error message, so it reports success.
                    if (!string.IsNullOrEmpty(updated?.ErrorMessage))
                        RenvedorApp.Current.MessageManager.ShortAlert("Sorry, there was an error while trying to update the data.");
                    else
                        RenvedorApp.Current.MessageManager.ShortAlert("Content has been updated!");
                }
                catch (Exception ex)
                {
                    Plugin.FirebaseCrashlytics.CrossFirebaseCrashlytics.Current.RecordException(ex);
                    RenvedorApp.Current.MessageManager.ShortAlert("Sorry, there was an error while trying to update the data.");
                }
                finally
                {
                    // finally also runs after the early returns inside try, so the button and
                    // indicator are restored on every path out of the task.
                    MainThread.BeginInvokeOnMainThread(UpdateDataButtonStopAnimation);
                }

                // The local function captures contentProfile itself, so it draws the profile
                // reread after an update rather than the one read at the start.
                void UpdateDataButtonStopAnimation()
                {
                    DownloadingIndicator.IsVisible = false;
                    UpdateDataButton.IsVisible = true;
                    UpdateDataButton.IsEnabled = true;
                    CampgroundDataInfo.FormattedText = GetFormattedCampgroundDataInfo(contentProfile);
                }
            }).ConfigureAwait(false);
        }
    }
}
