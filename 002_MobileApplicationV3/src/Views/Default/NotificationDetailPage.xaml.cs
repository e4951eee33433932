/*
 * Shows one stored notification, chosen by the id passed to the constructor. Each time the page
 * appears, it loads that notification in the background, marks it viewed and saves it back. It
 * then builds a view model that also uses campground data, and binds the page to it. If no
 * notification is found, the page closes itself. The buttons delete the notification, open its
 * campground page or open its link, reading the bound view model.
 */
using Renvedor.MobileApplicationV3.Helpers;
using Renvedor.MobileApplicationV3.Models.Factories;
using Renvedor.MobileApplicationV3.ViewModels;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Renvedor.MobileApplicationV3.Views.Default
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NotificationDetailPage : ContentPage
    {
        /// <summary>
        /// Set only in the constructor; it is the key for both loading and purging the
        /// notification.
        /// </summary>
        private int _notificationId { get; set; }

        /// <summary>
        /// Assigned near the end of DefaultDataBindAsync, and the same object becomes the
        /// BindingContext.
        /// </summary>
        public NotificationViewModel Notification { get; private set; }

        public NotificationDetailPage(int notificationId)
        {
            this.InitializeComponent();

            _notificationId = notificationId;
        }

        protected async override void OnAppearing()
        {
            // Not awaited, so the analytics event below is logged while the load is still running.
            DefaultDataBindAsync().FireAndForgetSafeAsync(null);
            // The page name gets a "default_" prefix, giving "default_NotificationDetailPage"; a
            // null user id is sent as an empty string.
            AnalyticsHelper.AddPageLoadEvent("default_" + GetType().Name, null, await RenvedorApp.Current.Preferences.LoggedInUserID().ConfigureAwait(false) ?? "");
        }

        private async Task DefaultDataBindAsync()
        {
            // UI changes are marshalled to the main thread because the awaits below may resume on
            // another thread.
            MainThread.BeginInvokeOnMainThread(() =>
            {
                LoadingIndicator.IsVisible = true;
                LoadingIndicatorBackground.IsVisible = true;
            });

            var notification = await RenvedorApp.Current.Preferences.GetNotificationAsync(_notificationId);

            // No stored notification for this id, so the page pops and marking and binding are
            // skipped.
            if (notification == null)
            {
                MainThread.BeginInvokeOnMainThread(async () =>
                {
                    await Navigation.PopAsync();

                    return;
                });

                return;
            }

            // The viewed status is saved before the campground load, so it persists even if the
            // later steps fail.
            notification.Status = Models.Notification.StatusTypes.Viewed;
            await RenvedorApp.Current.Preferences.UpdateNotificationAsync(notification);

            Models.CampgroundsBLL campgroundsBLL = new Models.CampgroundsBLL(RenvedorApp.Current.GetContentProfile());
            var campgrounds = await campgroundsBLL.GetCampgroundsAsync();

            Notification = NotificationViewModelFactory.Construct(notification, campgrounds, Helpers.PhotoHelper.GetPhotoRequestMaxWidth(RenvedorApp.Current.GetDeviceProfile()));
            BindingContext = Notification;

            // The indicator is hidden only on this success path; the null path leaves the page
            // instead.
            MainThread.BeginInvokeOnMainThread(() =>
            {
                LoadingIndicator.IsVisible = false;
                LoadingIndicatorBackground.IsVisible = false;
            });
        }

        private async void DeleteNotification_Clicked(object sender, System.EventArgs e)
        {
            // Purges by the stored id, not through Notification, so it does not depend on the bind
            // having finished.
            await RenvedorApp.Current.Preferences.PurgeNotificationAsync(_notificationId);
            RenvedorApp.Current.MessageManager.ShortAlert(Resx.AppResources.Notification_Deleted_Text);

            MainThread.BeginInvokeOnMainThread(async () =>
            {
                await Navigation.PopAsync();
            });
        }

        private void CampgroundViewButton_Clicked(object sender, System.EventArgs e)
        {
            // An id of zero or below counts as no campground and shows an alert instead.
            if (Notification.CampgroundID > 0)
            {
                MainThread.BeginInvokeOnMainThread(async () =>
                {
                    await Navigation.PushAsync(new Views.Campground.HomePage(Notification.CampgroundID));
                });
            }
            else
            {
                MainThread.BeginInvokeOnMainThread(() =>
                {
                    RenvedorApp.Current.MessageManager.ShortAlert("Sorry, unable to open campground.");
                });
            }
        }

        private void LinkViewButton_Clicked(object sender, System.EventArgs e)
        {
            // A null, empty or whitespace link shows an alert instead of opening the browser.
            if (!string.IsNullOrWhiteSpace(Notification.DeepLink))
            {
                MainThread.BeginInvokeOnMainThread(async () =>
                {
                    await Browser.OpenAsync(Notification.DeepLink);
                });
            }
            else
            {
                MainThread.BeginInvokeOnMainThread(() =>
                {
                    RenvedorApp.Current.MessageManager.ShortAlert("Sorry, unable to open link.");
                });
            }
        }
    }
}
