/*
 * Shows one attraction's details. The constructor stores the view model, takes its first address
 * and first link when present, and binds them and the attraction to page sections on the main
 * thread. The address and link sections are only made visible here when such an entry exists.
 * Appearing logs a page-load analytics event with the logged-in user id. Tap handlers share, dial
 * or browse using the Address and Link fields set by the constructor.
 */
using Renvedor.MobileApplicationV3.Helpers;
using Renvedor.MobileApplicationV3.Models;
using System;
using System.Linq;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Renvedor.MobileApplicationV3.Views.Campground
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AttractionDetailPage : ContentPage
    {
        private IEventTracker _eventTracker;
        private ViewModels.AttractionViewModel Attraction { get; set; }
        private Address Address { get; set; }
        private Link Link { get; set; }

        public AttractionDetailPage(ViewModels.AttractionViewModel attraction)
        {
            InitializeComponent();
            Attraction = attraction;

            // Only the first address is used; with none, Address stays null.
            if (attraction.Addresses.Count > 0)
            {
                Address = attraction.Addresses.First();
                MainThread.BeginInvokeOnMainThread(() =>
                {
                    slAddress.IsVisible = true;
                    slAddress.BindingContext = Address;
                });
            }
            if (attraction.Links.Count > 0)
            {
                Link = attraction.Links.First();
                MainThread.BeginInvokeOnMainThread(() =>
                {
                    lLink.IsVisible = true;
                    lLink.BindingContext = Link;
                });
            }
            MainThread.BeginInvokeOnMainThread(() =>
            {
                slAttraction.BindingContext = Attraction;
            });

            _eventTracker = DependencyService.Get<IEventTracker>();
        }

        protected override async void OnAppearing()
        {
            // For this page the name is "campground_AttractionDetailPage".
            var eventName = $"campground_{this.GetType().Name}";
            // After ConfigureAwait(false) the rest may run off the UI thread; a null user id is
            // sent as an empty string.
            var userId = await RenvedorApp.Current.Preferences.LoggedInUserID().ConfigureAwait(false);
            AnalyticsHelper.AddPageLoadEvent(eventName, null, userId ?? "");
        }

        private async void Share_Clicked(object sender, EventArgs e)
        {
            // Only the attraction's ShareLink is passed, as the shared Uri.
            await Share.RequestAsync(new ShareTextRequest
            {
                Uri = Attraction.ShareLink
            });
        }

        private void PhoneNumber_Tapped(object sender, EventArgs e)
        {
            // Catch clauses go from specific to general, and each alert is posted to the main
            // thread. A null Address throws a NullReferenceException before the dialer opens, so
            // the general message is shown.
            try
            {
                Xamarin.Essentials.PhoneDialer.Open(Address.PhoneNumber);
            }
            catch (ArgumentNullException)
            {
                MainThread.BeginInvokeOnMainThread(async () =>
                {
                    await DisplayAlert("Sorry", "There is no phone number associated with this attraction.", "Close");
                });
            }
            catch (FeatureNotSupportedException)
            {
                MainThread.BeginInvokeOnMainThread(async () =>
                {
                    await DisplayAlert("Sorry", "This device does not support opening of your phone dialer. Please try dialing the phone number.", "Close");
                });
            }
            catch (Exception)
            {
                MainThread.BeginInvokeOnMainThread(async () =>
                {
                    await DisplayAlert("Sorry", "There was an error while trying to open your phone dialer, please try again.", "Close");
                });
            }
        }

        private void Link_Tapped(object sender, EventArgs e)
        {
            // Link is only set, and lLink only made visible, when the attraction has at least one
            // link.
            MainThread.BeginInvokeOnMainThread(async () =>
            {
                await Browser.OpenAsync(Link.Url, BrowserLaunchMode.SystemPreferred).ConfigureAwait(false);
            });
        }
    }
}
