/*
 * Shows the locally stored notifications as a list of view models, each built from a notification
 * plus the full campground list, with a loading overlay shown while they load. Each time the page
 * appears it fetches campgrounds and notifications, then rebuilds the bound collection on the main
 * thread. Deleting a notification purges it from preferences and rebuilds the collection the same
 * way. While the page is visible it listens for display-info changes and updates the delete-button
 * corner radius on every view model. Tapping a row or the settings button pushes a detail or
 * settings page onto the flyout's detail navigation stack.
 */
using Renvedor.MobileApplicationV3.Helpers;
using Renvedor.MobileApplicationV3.Models;
using Renvedor.MobileApplicationV3.Models.Factories;
using Renvedor.MobileApplicationV3.Resx;
using Renvedor.MobileApplicationV3.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Xamarin.Essentials;
using System;

namespace Renvedor.MobileApplicationV3.Views.Default
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NotificationPage : ContentPage
    {
        /// <summary>
        /// Created once and set as the list's ItemsSource, then only cleared and refilled, so the
        /// list binding keeps pointing at the same instance.
        /// </summary>
        public ObservableCollection<NotificationViewModel> _notifications;
        List<Models.Campground> _campgroundsList;
        /// <summary>
        /// Filled in OnAppearing and reused by the delete handler, which therefore depends on the
        /// page having appeared first.
        /// </summary>
        List<Models.Campground> _allCampgrounds;

        public NotificationPage()
        {
            InitializeComponent();
        }

        protected override async void OnAppearing()
        {
            Xamarin.Essentials.MainThread.BeginInvokeOnMainThread(() =>
            {
                LoadingIndicator.IsVisible = true;
                LoadingIndicatorBackground.IsVisible = true;
            });

            // Notifications list
            if (this._notifications == null)
            {
                this._notifications = new ObservableCollection<NotificationViewModel>();
                NotificationsListView.ItemsSource = _notifications;
            }

            // Paired with the unsubscribe in OnDisappearing, so the handler is attached only while
            // the page is showing.
            DeviceDisplay.MainDisplayInfoChanged += OnMainDisplayInfoChanged;

            DeviceProfile deviceProfile = RenvedorApp.Current.GetDeviceProfile();

            // Reference campgrounds
            var campgroundsBll = new CampgroundsBLL(RenvedorApp.Current.GetContentProfile());
            // Campgrounds are fetched before notifications because each view model is built from a
            // notification together with this list.
            _allCampgrounds = await campgroundsBll.GetCampgroundsAsync(withMedia: false);

            List<Notification> allNotifications = await RenvedorApp.Current.Preferences.GetNotificationsAsync();
            // With the null-conditional operator, a null list gives null > 0, which is false, so
            // both null and empty take the clearing branch.
            if (allNotifications?.Count > 0)
            {
                Xamarin.Essentials.MainThread.BeginInvokeOnMainThread(() =>
                {
                    this._notifications.Clear();
                    foreach (Notification notification in allNotifications)
                        this._notifications.Add(NotificationViewModelFactory.Construct(notification, _allCampgrounds, PhotoHelper.GetPhotoRequestMaxWidth(deviceProfile)));
                });
            }
            else
            {
                Xamarin.Essentials.MainThread.BeginInvokeOnMainThread(() =>
                {
                    this._notifications.Clear();
                });
            }

            // This is queued after the rebuild above, so the overlay is hidden only once the list
            // has been refilled on the main thread.
            Xamarin.Essentials.MainThread.BeginInvokeOnMainThread(() =>
            {
                LoadingIndicator.IsVisible = false;
                LoadingIndicatorBackground.IsVisible = false;
            });

            // Analytics helper...
            string action = "default_" + this.GetType().Name;
            // ConfigureAwait(false) lets the analytics call continue off the UI thread; nothing
            // after it touches the UI.
            string userID = await RenvedorApp.Current.Preferences.LoggedInUserID().ConfigureAwait(false);
            // A missing user ID is sent as an empty string.
            AnalyticsHelper.AddPageLoadEvent(action, null, userID ?? "");
        }

        protected override void OnDisappearing()
        {
            DeviceDisplay.MainDisplayInfoChanged -= OnMainDisplayInfoChanged;
        }

        private void NotificationSettings_Clicked(object sender, EventArgs e)
        {
            Xamarin.Essentials.MainThread.BeginInvokeOnMainThread(async () =>
            {
                await (Application.Current.MainPage as FlyoutPage).Detail.Navigation.PushAsync(new Preferences.NotificationsPage());
            });
        }

        private void Notification_Clicked(object sender, EventArgs e)
        {
            Xamarin.Essentials.MainThread.BeginInvokeOnMainThread(async () =>
            {
                await (Application.Current.MainPage as FlyoutPage).Detail.Navigation.PushAsync(new NotificationPage());
            });
        }

        /// <summary>
        /// The notification ID comes from the button's CommandParameter and is unboxed directly to
        /// int.
        /// </summary>
        private async void btnDeleteNotification_Clicked(object sender, EventArgs e)
        {
            // Remove notification from local store...
            int notificationID = (int)((sender as ImageButton).CommandParameter);
            await RenvedorApp.Current.Preferences.PurgeNotificationAsync(notificationID);

            // Refresh notification list (Trigger rebinding active collection...)
            List<Notification> allNotifications = await RenvedorApp.Current.Preferences.GetNotificationsAsync();

            // Refresh view...
            Xamarin.Essentials.MainThread.BeginInvokeOnMainThread(() =>
            {
                this._notifications.Clear();
                foreach (Notification notification in allNotifications)
                    this._notifications.Add(NotificationViewModelFactory.Construct(notification, _allCampgrounds, PhotoHelper.GetPhotoRequestMaxWidth(RenvedorApp.Current.GetDeviceProfile())));

                RenvedorApp.Current.MessageManager?.ShortAlert(AppResources.Notification_Deleted_Text);
            });
        }

        private void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            // The ID is read from the first gesture recognizer on the tapped Grid. Convert.ToInt32
            // accepts either a boxed number or a numeric string.
            TapGestureRecognizer gesture = (TapGestureRecognizer)((Grid)sender).GestureRecognizers[0];
            int notificationID = Convert.ToInt32(gesture.CommandParameter);

            MainThread.BeginInvokeOnMainThread(async () =>
            {
                await (Application.Current.MainPage as FlyoutPage).Detail.Navigation.PushAsync(new NotificationDetailPage(notificationID));
            });
        }

        void OnMainDisplayInfoChanged(object sender, DisplayInfoChangedEventArgs e)
        {
            MainThread.BeginInvokeOnMainThread(() =>
            {
                SetDeleteButtonCornerRadius();
            });
        }

        /// <summary>
        /// Runs on the main thread from the display handler and gives each current view model a
        /// freshly computed radius from the factory.
        /// </summary>
        void SetDeleteButtonCornerRadius()
        {
            foreach (var notification in _notifications)
            {
                notification.DeleteButtonCornerRadius = NotificationViewModelFactory.GetDeleteButtonCornerRadius();
            }
        }
    }
}
