/*
 * Shows one campground event's details and lets the user share it, call its phone number, or open
 * its link or document. The constructor stores the event view model. OnAppearing takes the first
 * address, link and document, shows and binds their views on the main thread, then logs a
 * page-load analytics event. The tap handlers read the Address, Link and Document properties set
 * there, so they depend on OnAppearing having found matching items.
 */
using System;
using System.Linq;

using Renvedor.MobileApplicationV3.Helpers;
using Renvedor.MobileApplicationV3.Models;
using Renvedor.MobileApplicationV3.ViewModels;

using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Renvedor.MobileApplicationV3.Views.Campground
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EventDetailPage : ContentPage
    {
        #region Variables
        private IEventTracker _eventTracker;
        #endregion

        #region Properties
        private EventViewModel _event { get; set; }
        /// <summary>
        /// Set in OnAppearing only when the event has at least one item of this kind; otherwise it
        /// stays null.
        /// </summary>
        private Address Address { get; set; }
        private Link Link { get; set; }
        private Document Document { get; set; }

        #endregion

        #region Constructor
        public EventDetailPage(EventViewModel eEvent)
        {
            InitializeComponent();

            _event = eEvent;
            _eventTracker = DependencyService.Get<IEventTracker>();
        }
        #endregion

        #region Overridden Methods
        protected override async void OnAppearing()
        {
            // The binding work is queued, so the analytics code below runs without waiting for it.
            MainThread.BeginInvokeOnMainThread(() =>
            {
                // Only the first item of each collection is used; an empty collection leaves that
                // view's visibility and binding as they were.
                if (_event.Addresses.Count > 0)
                {
                    Address = _event.Addresses.First();
                    slAddress.IsVisible = true;
                    slAddress.BindingContext = Address;
                }

                if (_event.Links.Count > 0)
                {
                    Link = _event.Links.First();
                    lLink.IsVisible = true;
                    lLink.BindingContext = Link;
                }

                if (_event.Documents.Count > 0)
                {
                    Document = _event.Documents.First();
                    lDocument.IsVisible = true;
                    lDocument.BindingContext = Document;
                }

                slEvent.BindingContext = _event;
            });

            // For this page the tab is "campground_EventDetailPage".
            var tab = $"campground_{GetType().Name}";
            // ConfigureAwait(false) lets the rest of this method run off the main thread, so
            // nothing after it touches the UI.
            var userId = await RenvedorApp.Current.Preferences.LoggedInUserID().ConfigureAwait(false);

            // A null user ID is sent as an empty string.
            AnalyticsHelper.AddPageLoadEvent(tab, null, userId ?? "");
        }
        #endregion

        #region Click Events
        private void Share_Clicked(object sender, EventArgs e)
        {
            MainThread.BeginInvokeOnMainThread(async () =>
            {
                await Xamarin.Essentials.Share.RequestAsync(new ShareTextRequest
                {
                    Uri = _event.ShareLink
                });
            });
        }
        private void PhoneNumber_Tapped(object sender, EventArgs e)
        {
            // Each kind of failure gets its own alert, shown on the main thread. A null Address
            // causes a NullReferenceException, which falls through to the general catch.
            try
            {
                PhoneDialer.Open(Address.PhoneNumber);
            }
            catch (ArgumentNullException ex)
            {
                MainThread.BeginInvokeOnMainThread(async () =>
                {
                    await this.DisplayAlert("Sorry", "We couldn't find a phone number associated with this event.", "Close");
                });
            }
            catch (Xamarin.Essentials.FeatureNotSupportedException ex)
            {
                MainThread.BeginInvokeOnMainThread(async () =>
                {
                    await this.DisplayAlert("Sorry", "This device does not support opening of your phone dialer. Please try dialing the phone number.", "Close");
                });
            }
            catch (Exception ex)
            {
                MainThread.BeginInvokeOnMainThread(async () =>
                {
                    await this.DisplayAlert("Sorry", "There was an error while trying to open your phone dialer, please try again.", "Close");
                });
            }
        }
        private void Link_Tapped(object sender, EventArgs e)
        {
            MainThread.BeginInvokeOnMainThread(async () =>
            {
                await Browser.OpenAsync(Link.Url, BrowserLaunchMode.SystemPreferred).ConfigureAwait(false);
            });
        }
        private void Document_Tapped(object sender, EventArgs e)
        {
            MainThread.BeginInvokeOnMainThread(async () =>
            {
                // The base URL and document path are joined with no separator added, so any slash
                // between them must come from one of the two values.
                await Browser.OpenAsync(AppSettings.BaseImageUrl + Document.DocumentPath, BrowserLaunchMode.SystemPreferred).ConfigureAwait(false);
            });
        }
        #endregion
    }
}
