using Renvedor.MobileApplicationV3.Models.Interfaces;
using Renvedor.MobileApplicationV3.Models.Services;
using Renvedor.MobileApplicationV3.Resources;
using Renvedor.MobileApplicationV3.ViewModels;
using Renvedor.MobileApplicationV3.Views.Shared;
using System;
using System.Linq;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Renvedor.MobileApplicationV3.Views.Default
{
    /// <summary>
    /// Allow the user to enter in a location string to search for campgrounds
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FindRenvedorPage : ContentPage, IHasCollectionView
    {
        /// <summary>
        /// CollectionView for the recent search list for external references
        /// </summary>
        public CollectionView RecentCollectionView => cViewRecent;

        /// <summary>
        /// CollectionView for the campground list for external reference
        /// </summary>
        public CollectionView CampgroundCollectionView => cViewLocations;

        /// <summary>
        /// Last created instance of this page
        /// </summary>
        public static FindRenvedorPage LastInstance = null;

        /// <summary>
        /// Initialization
        /// </summary>
        public FindRenvedorPage()
        {
            InitializeComponent();

            LastInstance = this;

            cViewLocations.ItemTemplate = new DataTemplate(() =>
            {
                var ctrlCampground = new CampgroundListing()
                {
                    Padding = new Thickness(10, 0)
                };

                ctrlCampground.BookingClicked += CampgroundListing_BookingClicked;
                ctrlCampground.Campground_Tapped += CampgroundListing_Campground_Tapped;

                ctrlCampground.SetBinding(CampgroundListing.HeightRequestProperty, new Binding(
                    path: "ListViewRowHeightRequest"));

                ctrlCampground.MapClicked += CampgroundCard_NavigateClicked;


                ctrlCampground.Triggers.Add(new DataTrigger(typeof(CampgroundListing))
                {
                    Binding = new Binding("IsFilterMatch"),
                    Value = "False", // Binding values are *always* strings
                    Setters =
                    {
                                    new Setter { Property = VisualElement.OpacityProperty, Value = 0.6  }
                    }
                });

                return ctrlCampground;
            });
        }

        #region Event Handlers

        #region Button and Action List events

        /// <summary>
        /// Triggered when the user clicks on the NotificationIcon button
        /// </summary>
        /// <param name="sender">Notification button</param>
        /// <param name="e">Event args</param>
        private void NotificationIcon_Clicked(object sender, EventArgs e)
        {
            var model = (FindRenvedorListViewModel)BindingContext;

            contentView.IsVisible = false;

            bool isUserLoggedIn = Preferences.Get(AccountService.PREFS_ISLOGGEDIN, false);

            // Send them to login or user's notification settings page
            if (isUserLoggedIn == false)
            {
                Navigation.PushAsync(model.PageModel.SessionManager.Navigation.RequiredLoginPage);
            }
            else
            {
                Navigation.PushAsync(model.PageModel.SessionManager.Navigation.NotificationsPage);
            }
        }

        #endregion

        #region DialogModal events

        /// <summary>
        /// Handler for when the page is being hidden or closed.  This should be used to unsubscribe events
        /// and cleanup GC variables.
        /// </summary>
        /// <param name="sender">FindRenvedorPage</param>
        /// <param name="e">EventArgs</param>
        private void ContentPage_Disappearing(object sender, System.EventArgs e)
        {

            var model = (FindRenvedorListViewModel)BindingContext;

            model.OnPageHidden();
        }


        /// <summary>
        /// Handler for when the page is shown.
        /// </summary>
        /// <param name="sender">FindRenvedorPage</param>
        /// <param name="e">EventArgs</param>
        private void ContentPage_Appearing(object sender, System.EventArgs e)
        {

            var model = (FindRenvedorListViewModel)BindingContext;

            model.OnPageShowing(true);
        }


        #endregion


        #region CollectionView events

        /// <summary>
        /// On tap of a CampgroundListItem ctrl, this will redirect the user to a Campground Page to view details
        /// </summary>
        /// <param name="sender">CampgroundListItem Template</param>
        /// <param name="campgroundId">Campground ID </param>
        private async void CampgroundListing_Campground_Tapped(object sender, int campgroundId)
        {
            var dataUri = new Uri($"CampgroundPage?campgroundId={campgroundId}&showInfo=false", UriKind.Relative);

            await Shell.Current.GoToAsync(dataUri.ToString());
        }



        /// <summary>
        /// Triggered when the user taps the NavigateCampground button. This will redirect the user to the map for the given campground.
        /// </summary>
        /// <param name="sender">CampgroundListing</param>
        /// <param name="e">EventArgs</param>
        private async void CampgroundCard_NavigateClicked(object sender, EventArgs e)
        {
            bool isConnected = Connectivity.NetworkAccess == NetworkAccess.Internet;

            if (isConnected == false)
            {
                await DisplayAlert(
                    AppResources.Text_ConnectionLostTitle,
                    AppResources.Text_ConnectionLostDescription,
                    AppResources.Text_OK);

                return;
            }


            var ctrl = (CampgroundListing)sender;

            var index = cViewLocations.ItemsSource.Cast<CampgroundListItemViewModel>().ToList().IndexOf(ctrl.ViewModel);

            var item = (CampgroundListItemViewModel)cViewLocations.ItemsSource.Cast<CampgroundListItemViewModel>().ToList().ElementAt(index);


            int campgroundId = item.CampgroundID;

            string latitude = item.Latitude;
            string longitude = item.Longtitude;


            var controller = ShowMapRedirectWindow(ctrl);


            if (controller != null)
            {
                controller.CenterLatitude = latitude;
                controller.CenterLongitude = longitude;
                controller.CampgroundID = campgroundId;
            }
        }

        /// <summary>
        /// On tap of the "Book" button for a campground card, this will redirect the user to booking for the given campground.
        /// </summary>
        /// <param name="sender">CampgroundListing</param>
        /// <param name="e">EventArgs</param>
        private void CampgroundListing_BookingClicked(object sender, EventArgs e)
        {
            var ctrl = (CampgroundListing)sender;

            var dataUri = new Uri($"BookingNamePage?campgroundId={ctrl.ViewModel.CampgroundID}", UriKind.Relative);

            _ = Shell.Current.GoToAsync(dataUri.ToString());
        }

        #endregion
        #endregion
    }
}
